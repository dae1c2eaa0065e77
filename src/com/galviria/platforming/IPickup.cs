/*
 * Interface that PlayerPickup calls on a touched object to collect it.
 */
namespace com.galviria.platforming {
    interface IPickup {
        void PickedUp();
    }
}
