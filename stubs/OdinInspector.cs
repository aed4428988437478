// Stand-in for Odin Inspector, which no registry serves: its attributes only shape the editor, and
// SerializedMonoBehaviour lets a component keep a Dictionary, which the stand-in engine copies.
using System;
using UnityEngine;

namespace Sirenix.OdinInspector
{
    public class HideMonoScriptAttribute : Attribute { }
    public class TitleAttribute : Attribute { public TitleAttribute(string title, string subtitle = null) { } }
    public class ReadOnlyAttribute : Attribute { }
    public class LabelTextAttribute : Attribute { public LabelTextAttribute(string text) { } }
    public class SuffixLabelAttribute : Attribute { public SuffixLabelAttribute(string label) { } }
    public class ShowInInspectorAttribute : Attribute { }

    public class SerializedMonoBehaviour : MonoBehaviour { }
}
