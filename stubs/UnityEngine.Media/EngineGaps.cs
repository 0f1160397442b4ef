// Engine members this stand-in needs that the engine stand-in lacks; the lead folds these into stubs/UnityEngine.
namespace UnityEngine
{
    public partial struct Bounds
    {
        private Vector3 c, s;
        public Bounds(Vector3 center, Vector3 size) { c = center; s = size; }
        public Vector3 center => c;
        public Vector3 size => s;
    }

    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

    public static partial class Screen
    {
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
    }
}
