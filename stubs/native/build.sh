#!/bin/sh
# Builds the native stand-ins (see README) into OUTDIR: stubs/native/build.sh OUTDIR
# Needs gcc and libjpeg's headers (Debian: libjpeg-dev). CC may name another compiler.
set -e
out=${1:?usage: build.sh OUTDIR}
src=$(cd "$(dirname "$0")" && pwd)
cc=${CC:-gcc}
flags="-shared -fPIC -O2 -Wall"
mkdir -p "$out"
$cc $flags -o "$out/libPQDetectionSDKTool.so" "$src/PQDetectionSDKTool.c"
$cc $flags -o "$out/libRaw2Jpeg.so" "$src/Raw2Jpeg.c" -ljpeg
$cc $flags -o "$out/libComdlg32.so" "$src/Comdlg32.c"
