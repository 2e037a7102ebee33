// Replacement for the maker's framework (java.util): a growable list with Java's Vector methods.
namespace java.util {
    public class Vector<T> : System.Collections.Generic.List<T> {
    }
}
