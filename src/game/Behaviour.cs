/*
 * Declares an empty class whose constructor does nothing.
 */
namespace game {
	public class Behaviour {
		public Behaviour(){
			
		}
	}
}
