// Stand-in for ScnViewGestures' Android renderer: the head calls Init so the linker keeps the
// renderer; the app never uses a ViewGestures view, so there is nothing to register.
namespace ScnViewGestures.Plugin.Forms.Droid.Renderers
{
    public class ViewGesturesRenderer
    {
        public static void Init() { }
    }
}
