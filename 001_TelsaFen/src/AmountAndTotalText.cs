/*
 * Writes two float values into two UI Text fields. Each value uses its own format string, set in
 * the inspector, under the invariant culture.
 */
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

public class AmountAndTotalText : MonoBehaviour
{
    [SerializeField]
    private Text amountText;

    [SerializeField]
    private Text totalText;

    [SerializeField]
    private string amountFormat = "00000";

    [SerializeField]
    private string totalFormat = "00000";

    public void SetAmountAndTotal(float value, float total)
    {
        // With the default "00000" format, 42.7 rounds and pads to "00043". The invariant culture
        // keeps the output the same on every device locale.
        amountText.text = value.ToString(amountFormat, CultureInfo.InvariantCulture);
        totalText.text = total.ToString(totalFormat, CultureInfo.InvariantCulture);
    }
}
