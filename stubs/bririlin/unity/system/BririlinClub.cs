// Stand-in for the maker's club app: the package name the game looks for on the device.
namespace bririlin.unity.system
{
    public class BririlinClub
    {
        public const string PACKAGE_NAME = "com.example.bririlinclub";
    }
}
