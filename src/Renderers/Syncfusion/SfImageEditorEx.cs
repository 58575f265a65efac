namespace Talnodex.Theta.Renderers.Syncfusion
{
    /// <summary>
    /// The crop preview's image editor.
    /// </summary>
    public class SfImageEditorEx : global::Syncfusion.SfImageEditor.XForms.SfImageEditor
    {
    }
}
