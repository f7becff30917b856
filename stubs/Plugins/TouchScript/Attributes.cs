// Stand-in for the TouchScript plug-in's inspector attributes (TouchScript.Utils.Attributes): the namespace is imported by the code; no member is used.
namespace TouchScript.Utils.Attributes
{
}
