using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Универсальное состояние с эффектом плавного затемнения
/// </summary>
public class FadeStatusUI : StatusUI
{
    /// <summary>
    /// Выводимая информация о здоровье и энергии
    /// </summary>
    public Image healthValue;
    public Image energyValue;

    /// <summary>
    /// При обновлении данных выводим актуальные статусы
    /// </summary>
    /// <param name="health">Доля здоровья</param>
    /// <param name="energy">Доля энергии</param>
    public virtual void SetHealthEnergy(float health, float energy)
    {
        // На любой случай при обновлении устанавливаем статические картинки заново (так как при обводке кнопки может быть зажата)
        for (int i = 0; i < images.Length; i++)
        {
            // Static images get their full alpha back, because the previous fade left them
            // transparent.
            images[i].color = new Color(1, 1, 1, 1);
        }
        healthValue.color = new Color(healthValue.color.r, healthValue.color.g, healthValue.color.b, 1);
        healthValue.fillAmount = health;
        energyValue.color = new Color(energyValue.color.r, energyValue.color.g, energyValue.color.b, 1);
        energyValue.fillAmount = energy;
        // Затемнение компонентов
        FadeOutUI();
    }

    List<Coroutine> fadeOutList;
    /// <summary>
    /// Вызывает эффект затухания для компонентов интерфейса
    /// </summary>
    public void FadeOutUI()
    {
        // The list is created lazily on first use. Later calls stop any running fades so only one
        // fade animates at a time.
        if (fadeOutList == null)
        {
            fadeOutList = new List<Coroutine>();
        }
        else
        {
            for (int i = 0; i < fadeOutList.Count; i++)
            {
                StopCoroutine(fadeOutList[i]);
            }
            fadeOutList.Clear();
            
        }
        // Добавляем эффект затухания
        fadeOutList.Add(StartCoroutine(FadeOutAnim()));
    }

    /// <summary>
    /// Корутина плавного затухания компонентов интерфейса
    /// </summary>
    protected virtual IEnumerator FadeOutAnim()
    {
        // The HUD stays fully visible for 1 second before fading, which gives the 1 second grace
        // before fading starts.
        yield return new WaitForSeconds(1f);

        // Проходим через все компоненты интерфейса
        List<TextMeshProUGUI> texts = new List<TextMeshProUGUI>(transform.GetComponentsInChildren<TextMeshProUGUI>());
        List<Image> images = new List<Image>(transform.GetComponentsInChildren<Image>());
        List<Color> defTexts = new List<Color>();
        List<Color> defColors = new List<Color>();
        for (int i = 0; i < texts.Count; i++)
        {
            // Start colours are captured after the delay, so whatever alpha is set then becomes
            // the fade's starting point.
            defTexts.Add(texts[i].color);
        }
        for (int i = 0; i < images.Count; i++)
        {
            defColors.Add(images[i].color);
        }
        float counter = 0;
        float duration = 3f;
        while (counter < duration)
        {
            counter += Time.deltaTime;
            for (int i = 0; i < texts.Count; i++)
            {
                // Alpha falls linearly to zero over 3 seconds. For example, after 1.5 seconds an
                // alpha of 1 is 0.5. The last frame can overshoot slightly below zero.
                texts[i].color = new Color(defTexts[i].r, defTexts[i].g, defTexts[i].b, defTexts[i].a - (counter/duration)*defTexts[i].a);
            }
            for (int i = 0; i < images.Count; i++)
            {
                images[i].color = new Color(defColors[i].r, defColors[i].g, defColors[i].b, defColors[i].a - (counter / duration) * defColors[i].a);
            }
            yield return null;
        }
    }
}
