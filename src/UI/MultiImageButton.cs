// A button whose several images follow its state; the state is the Button's.
public class MultiImageButton : UnityEngine.UI.Button
{
}
