/*
 * Handles the location consent choice: sharing records consent on the device avatar and then opens
 * the map, while declining just opens the map. Back navigation is refused, so a choice is needed
 * to leave.
 */
using chat.manager;

namespace chat.controller.uiPanels
{
    public class LocationConsentController : Panel
    {
        public void SharePublic()
        {
            ChatManagers.Instance.deviceUserManager.deviceAvatarController.ConsentToShareLocation();
            ChatManagers.Instance.uiManager.ShowMapView();
        }

        public void DeclineAndGoPrivate()
        {
            ChatManagers.Instance.uiManager.ShowMapView();
        }

        public override bool CanGoBack()
        {
            return false;
        }
    }
}
