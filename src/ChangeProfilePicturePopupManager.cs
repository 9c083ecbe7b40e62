/// <summary>
/// Popup buttons that hand off to NativeToolkit for a camera shot or an image pick.
/// </summary>
public class ChangeProfilePicturePopupManager : BasicPopupManager
{
    public void TakePhoto_OnClick()
    {
        NativeToolkit.TakeCameraShot();
    }

    public void ChoosePhoto_OnClick()
    {
        NativeToolkit.PickImage();
    }
}
