// Replacement for the maker's framework (bririlin.unity.m3d4.util3d): a 3D vector.
namespace bririlin.unity.m3d4.util3d {
    public class Vector3D {
        public float x;
        public float y;
        public float z;
    }
}
