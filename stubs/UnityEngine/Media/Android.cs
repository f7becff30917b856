// Stand-in for UnityEngine's Android Java bridge (part of the engine stand-in, see README): there is no Android VM here, so calls do nothing and return default values.
using System;

namespace UnityEngine
{
    public struct jvalue
    {
    }

    public class AndroidJavaObject : IDisposable
    {
        /// <summary>
        /// The constructor ignores className and args, so naming a class that does not exist raises
        /// no error here, unlike Unity, which throws an AndroidJavaException.
        /// </summary>
        public AndroidJavaObject(string className, params object[] args)
        {
        }

        public void Call(string methodName, params object[] args)
        {
        }

        public ReturnType Call<ReturnType>(string methodName, params object[] args)
        {
            return default(ReturnType);
        }

        public FieldType GetStatic<FieldType>(string fieldName)
        {
            return default(FieldType);
        }

        public IntPtr GetRawObject()
        {
            return IntPtr.Zero;
        }

        public IntPtr GetRawClass()
        {
            return IntPtr.Zero;
        }

        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }

    public static class AndroidJNI
    {
        public static int AttachCurrentThread()
        {
            return 0;
        }

        public static string CallStringMethod(IntPtr obj, IntPtr methodID, jvalue[] args)
        {
            return null;
        }

        public static void DeleteGlobalRef(IntPtr obj)
        {
        }
    }

    public static class AndroidJNIHelper
    {
        public static IntPtr GetMethodID(IntPtr javaClass, string methodName, string signature)
        {
            return IntPtr.Zero;
        }

        public static ArrayType ConvertFromJNIArray<ArrayType>(IntPtr array)
        {
            return default(ArrayType);
        }
    }
}
