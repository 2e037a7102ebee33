// Replacement for the maker's framework (java.lang): a boxed int, equal and hashed by value.
namespace java.lang {
    public class JInteger {
        public const int MAX_VALUE = int.MaxValue;

        readonly int value_;

        public JInteger(int value) {
            value_ = value;
        }

        /// <summary>
        /// Every conversion allocates a new object; Java's autoboxing reuses cached Integers for
        /// -128 to 127.
        /// </summary>
        public static implicit operator JInteger(int value) {
            return new JInteger(value);
        }

        public static implicit operator int(JInteger value) {
            return value.value_;
        }

        public override bool Equals(object obj) {
            JInteger o = obj as JInteger;
            return o != null && o.value_ == value_;
        }

        public override int GetHashCode() {
            return value_;
        }

        public override string ToString() {
            return value_.ToString();
        }
    }
}
