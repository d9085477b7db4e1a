using UnityEngine;
using UnityEngine.UI;

// One attribute bar of the garage: the attribute's value at a level and how full the bar is.
public class UIEnergyBar : MonoBehaviour
{
    public Text txtValue;
    public int index;
    public float value;
    public float fillAmount;

    public void Show(int level, int start, int max, float maxLevel, int index, bool animate)
    {
        this.index = index;
        // Same rule as the bike's attribute: start at level 0, max at maxLevel.
        value = maxLevel > 0 ? start + (max - start) * level / maxLevel : start;
        fillAmount = max > 0 ? value / max : 0f;
        txtValue.text = Mathf.RoundToInt(value) + "";
    }
}
