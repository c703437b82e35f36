/*
 * Shows a world-space text bubble that turns each frame to match the main camera's facing, shows a
 * message for three seconds, then calls back and can fade itself away. ShowDialog replaces any
 * running message, and Destroy fades over 50 frames before removing the object.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;

public class OnHeadChatbox : MonoBehaviour
{
    public TextMeshProUGUI Textbox;

    Coroutine textCoroutine;
    Coroutine fadeCoroutine;
    RectTransform rectTransform;

    void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
    }

    public void Start()
    {
        var canvas = rectTransform.GetComponent<Canvas>();
        canvas.renderMode = RenderMode.WorldSpace;
    }

    public void Update()
    {
        rectTransform.rotation = Quaternion.LookRotation(Camera.main.transform.forward);
    }

    void OnDisable()
    {
        // Disabling removes the whole object, so the box cannot be hidden and shown again.
        UnityEngine.Object.Destroy(this.gameObject);
    }


    public void ShowDialog(string Message, Action FinishCallBack, bool Destroy = false)
    {
        if (textCoroutine != null)
        {
            // A message that is still showing is stopped here, so its callback never fires.
            StopCoroutine(textCoroutine);
            textCoroutine = null;
        }

        textCoroutine = StartCoroutine(AnimateText(Message, FinishCallBack, Destroy));
    }


    IEnumerator AnimateText(string Text, Action FinishCallBack, bool Destroy)
    {
        Textbox.text = Text;
        yield return new WaitForSeconds(3);

        FinishCallBack?.Invoke();

        if (Destroy)
        {
            this.Destroy();
        }
    }

    public void Destroy()
    {
        fadeCoroutine = StartCoroutine(FadeOut());
    }

    IEnumerator FadeOut()
    {
        var canvasGroup = GetComponent<CanvasGroup>();
        for (float i = 0; i < 50; ++i)
        {
            // Alpha steps 1, 0.98, … 0.02 over 50 frames, and the object is removed before it
            // reaches zero.
            canvasGroup.alpha = 1 - (i / 50);
            yield return new WaitForEndOfFrame();
        }

        Destroy(this.gameObject);

        yield return null;
    }


}
