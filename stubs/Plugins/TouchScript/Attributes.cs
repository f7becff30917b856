// Stand-in for the TouchScript plug-in's inspector attributes (TouchScript.Utils.Attributes).
using UnityEngine;

namespace TouchScript.Utils.Attributes
{
    /// <summary>
    /// Inspector hint: draws a bool field with its toggle on the left. No effect at run time.
    /// </summary>
    public sealed class ToggleLeftAttribute : PropertyAttribute
    {
    }
}
