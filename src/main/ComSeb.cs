/*
 * Names one sprite index as an enum constant for other code.
 */
namespace main
{
    // resCom_ のスプライトID
    public class ComSeb
    {
        public enum ComSebId
        {
            FINGER_RIGHT = 3,
        }
    }
}
