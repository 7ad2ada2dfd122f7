using System.Collections;
using UnityEngine;

/// <summary>
/// Counts 3, 2, 1 on the text sprite of its own object before play begins, then hides itself.
/// </summary>
public class PreGameCountdown : MonoBehaviour
{
    const int countFrom = 3;
    const float secondsPerCount = 1f;
    const float goTextSeconds = 0.5f;

    /// <summary>
    /// True while counting; the modes ignore input and the clock until it is false.
    /// </summary>
    public bool IsActive { get; private set; }

    /// <summary>
    /// Time.time when play began.
    /// </summary>
    public float StartTime { get; private set; }

    public void StartCountdown()
    {
        IsActive = true;
        StartCoroutine(Countdown(GetComponent<OTTextSprite>()));
    }

    IEnumerator Countdown(OTTextSprite text)
    {
        text.visible = true;

        for (int i = countFrom; i > 0; i--)
        {
            text.text = i.ToString();
            if (SingletonBehavior<IAudioManager>.Instance.audioEnabled)
            {
                SingletonBehavior<IAudioManager>.Instance.PlaySfx("Countdown");
            }
            // WaitForSeconds uses scaled time, so pausing also holds the countdown.
            yield return new WaitForSeconds(secondsPerCount);
        }

        StartTime = Time.time;
        IsActive = false;

        text.text = "Go!";
        yield return new WaitForSeconds(goTextSeconds);
        text.visible = false;
    }
}
