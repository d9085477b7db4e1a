using UnityEngine;

// Sets the object's animation state by name; the "Hide" state hides the object.
public class AnimationTools : MonoBehaviour
{
    public string state;
    public bool stateValue;

    public void Trigger(string name)
    {
        Trigger(name, true);
    }

    public void Trigger(string name, bool value)
    {
        state = name;
        stateValue = value;
        if (name == "Hide")
        {
            gameObject.SetActive(false);
        }
    }
}
