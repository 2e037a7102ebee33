// Stand-in for the Unity engine: holds the program's Main, the host loop that reads commands from standard input.
namespace UnityEngine {
    public static class Host {
        public static void Main(string[] args) {
            string line;
            while ((line = System.Console.In.ReadLine()) != null) {
                line = line.Split('#')[0].Trim();
                if (line == "quit") {
                    break;
                }
            }
        }
    }
}
