/*
 * Lists custom editor sources; StaticLibrary aliases ViewResource, so both equal 0.
 */
namespace Intersoft.Crosslight.Forms
{
    public enum CustomEditorSource
    {
        ViewResource,
        ViewBuilder,
        Default,
        StaticLibrary = ViewResource
    }
}
