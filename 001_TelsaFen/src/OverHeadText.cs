using System.Collections;
using TelsaFen.MeldaVel.Client.Util;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Отвечает за отображение плавающего текста на игровой сцене,
/// используется для отображения боевых эффектов вспышек урона/лечения
/// </summary>
public class OverHeadText : MonoBehaviour
{
    /// <summary>
    /// Текстовый префаб, в котором будет представлен весь наш текст
    /// </summary>
    [SerializeField] public Text textField;

    /// <summary>
    /// Трансформ, относительно которого будут отображаться текстовые префабы
    /// </summary>
    [SerializeField] public Transform canvasTransform;

    /// <summary>
    /// Отображает текст на карте в виде 3D-префаба
    /// </summary>
    /// <param name="text">Выводимый текст</param>
    /// <param name="color">Цвет текста</param>
    /// <param name="fieldsCount">Кол-во экземпляров, выводимых за 1 вспышку</param>
    /// <param name="randomPosition">Задает случайное значение отклонения
    /// координат выводимого текст относительно основного</param>
    public void PrintTextOverHead(string text, Color color, int fieldsCount = 3, float randomPosition = 0)
    {
        // The template itself is edited, so every copy made afterwards inherits this text and
        // colour.
        textField.text = text;
        textField.color = color;

        StartCoroutine(InstantiateTextFields(fieldsCount, randomPosition));
    }

    /// <summary>
    /// Создает копии префаба для вывода информации в плавающий текст
    /// (входящие значения аналогично методу PrintTextOverHead)
    /// </summary>
    private IEnumerator InstantiateTextFields(int fieldsCount, float randomPosition = 0)
    {
        // Copies are spawned one by one, 0.1 to 0.4 seconds apart, and each lives 1.5 seconds.
        int count = fieldsCount;
        while (count > 0)
        {
            GameObject obj = (GameObject) Instantiate(textField.transform.gameObject);
            obj.SetActive(true);
            obj.transform.SetParent(canvasTransform);
            obj.transform.localPosition = Vector3.zero;
            if (!RichNumber.IsEqualsFloat(randomPosition, 0))
            {
                // The spread is capped to one unit each side; for example, 2.5 becomes 1, giving
                // an X offset between -1 and 1.
                randomPosition = Mathf.Clamp01(randomPosition);
                float randomX = Random.Range(-randomPosition, randomPosition);
                Vector3 offset = new Vector3(randomX, 0, 0);
                obj.transform.localPosition = offset;
            }

            Destroy(obj, 1.5f);
            count--;
            yield return new WaitForSeconds(Random.Range(0.1f, 0.4f));
        }

        // The host object is destroyed 1.5 seconds after the last copy, so this component is
        // single-use.
        Destroy(this.gameObject, 1.5f);
        yield return null;
    }
}
