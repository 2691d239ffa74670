using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public static class Utils {

    /// <summary>
    /// Types s into the text at charsPerSecond, one prefix per frame, until all of it shows; it
    /// stops once another writer has replaced what it last wrote.
    /// </summary>
    public static IEnumerator TweenText(Text text, string s, float charsPerSecond) {
        float shown = 0f;
        string written = text.text;
        while (text.text == written && (int)shown < s.Length) {
            text.text = written = s.Substring(0, (int)shown);
            yield return null;
            shown += charsPerSecond * Time.deltaTime;
        }
        if (text.text == written) {
            text.text = s;
        }
    }

    /// <summary>
    /// Fades the group's alpha from its current value to 1 (visible) or 0 over the given time.
    /// </summary>
    public static IEnumerator FadeCanvasGroup(CanvasGroup group, float seconds, bool visible) {
        float start = group.alpha;
        float target = visible ? 1f : 0f;
        float t = 0f;
        while (t < seconds) {
            yield return null;
            t += Time.deltaTime;
            group.alpha = Mathf.Lerp(start, target, t / seconds);
        }
        group.alpha = target;
    }

    /// <summary>
    /// Moves t toward point at speed, only on the axes that are 1; on the axes that are 0 it keeps
    /// its starting coordinate. Ends on arrival.
    /// </summary>
    public static IEnumerator MoveTo(Transform t, Vector3 point, float speed, Vector3 axes) {
        Vector3 target = Vector3.Scale(point, axes) + Vector3.Scale(t.position, Vector3.one - axes);
        while (t.position != target) {
            t.position = Vector3.MoveTowards(t.position, target, speed * Time.deltaTime);
            yield return null;
        }
    }

    public static void Shuffle<T>(T[] array) {
        for (int i = array.Length - 1; i > 0; i--) {
            int j = UnityEngine.Random.Range(0, i + 1);
            T temp = array[i];
            array[i] = array[j];
            array[j] = temp;
        }
    }
}
