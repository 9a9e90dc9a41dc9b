/*
 * Shows signed attack and armor bonuses, each as a pair of up and down icons plus a coloured
 * number. Both public setters pass their values to one helper, which turns the float into an int
 * by dropping the fraction. That helper shows the decrease icon only for negative values and hides
 * the number at zero. Awake resets both bonuses to zero, so the view starts with the increase
 * icons on and no numbers shown.
 */
using TelsaFen.MeldaVel.Client.Util;
using UnityEngine;
using UnityEngine.UI;

public class StatsBonusView : MonoBehaviour
{
    [SerializeField] private GameObject armorIncreacedIcon;
    [SerializeField] private GameObject armorDecreacedIcon;
    [SerializeField] private GameObject attackIncreacedIcon;
    [SerializeField] private GameObject attackDecreacedIcon;
    [SerializeField] private Text attackValueText;
    [SerializeField] private Text armorValueText;
    
    [SerializeField] private Color increaceColor;
    [SerializeField] private Color decreaceColor;
    
    public void SetAttackBonus(float attackValue) {
        SetValueAndToggleImage(attackValue, attackIncreacedIcon, attackDecreacedIcon, attackValueText);
    }
    
    public void SetArmorBonus(float armorValue) {
        SetValueAndToggleImage(armorValue, armorIncreacedIcon, armorDecreacedIcon, armorValueText);
    }
    
    private void Awake() {
        SetArmorBonus(0);
        SetAttackBonus(0);
    }
    
    private void SetValueAndToggleImage(float value, GameObject increacedIcon, GameObject decreacedIcon, Text valueText) {
           // The cast drops the fraction, so 0.9 and -0.5 both become 0 and count as no bonus,
           // which shows the increase icon and hides the text.
           var intVal = (int) value;
        if (intVal < 0) {
            GameObjects.Active(decreacedIcon);
            GameObjects.NotActive(increacedIcon);
        } else {
            GameObjects.Active(increacedIcon);
            GameObjects.NotActive(decreacedIcon);
        }
            
        // At zero the text is only hidden, so its previous colour and string stay until a non-zero
        // value arrives.
        valueText.gameObject.SetActive(intVal != 0);

        if (intVal > 0) {
            valueText.color = increaceColor;
            // The custom format gives 7 as "+7"; the negative branch relies on the minus sign
            // being added automatically, so -3 shows as "-3".
            valueText.text = intVal.ToString("+###");
        } else if (intVal < 0) {
            valueText.color = decreaceColor;
            valueText.text = intVal.ToString("###");
        }
    }
}
