// Replacement for the maker's framework (bririlin.unity.util): debug log to standard error (Config.PRINT), errors always.
using bririlin.common.cfg;

namespace bririlin.unity.util {
    public class Log {
        public static void Print(string s) {
            if (Config.PRINT) {
                System.Console.Error.Write(s);
            }
        }

        public static void Println(string s) {
            if (Config.PRINT) {
                System.Console.Error.WriteLine(s);
            }
        }

        public static void Info(object o, object arg = null) {
            if (Config.PRINT) {
                System.Console.Error.WriteLine(arg == null ? "" + o : o + " " + arg);
            }
        }

        public static void Error(object o) {
            System.Console.Error.WriteLine("ERROR: " + o);
        }
    }
}
