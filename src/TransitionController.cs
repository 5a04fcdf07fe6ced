/*
 * Runs screen transitions: horizontal slides done with iTween, and a full-screen black fade
 * advanced in FixedUpdate. Slide-off and fade requests store their callback target and method name
 * in fields, so only the latest request of each kind is remembered and a newer call replaces a
 * pending callback. Callbacks are delivered with SendMessage by method name once the slide or fade
 * finishes.
 */
using System.Collections;
using UnityEngine;
using SelmeRel.WordsWithFam;

public class TransitionController : MonoBehaviour {

    public static TransitionController singleton;
    public SpriteRenderer BlackFaderSprite;

    /// <summary>
    /// Kept between DoTransition_SlideOffScreen and its iTween completion so the object can be
    /// deactivated and the caller notified.
    /// </summary>
    GameObject ObjectSlidingOffScreen;
    GameObject SlideOffScreen_ResponseObj;
    string SlideOffScreen_ResponseMethod = string.Empty;

    bool isFadingBlack = false;
    /// <summary>
    /// Set to 1 for a fade to black and 0 for a fade from black.
    /// </summary>
    float targetBlackFadeAlpha = 0f;
    GameObject fadeToBlackCompleteTarget;
    string fadeToBlackCompleteMethod = string.Empty;

    // Use this for initialization
    void Start () {
        singleton = this;
    }
	
    void FixedUpdate ()
    {
        if (isFadingBlack)
        {
            Color oColor = BlackFaderSprite.color;
            // Moves 2 alpha per second, so a full fade between 0 and 1 lasts 0.5 s; MoveTowards
            // returns the target exactly on the last step, which lets the equality check below end
            // the fade.
            oColor.a = Mathf.MoveTowards(oColor.a, targetBlackFadeAlpha, Time.fixedDeltaTime * 2f);
            BlackFaderSprite.color = oColor;

            if (oColor.a == targetBlackFadeAlpha)
            {
                isFadingBlack = false;
                // Without DontRequireReceiver, SendMessage logs an error if the target has no
                // method of that name.
                if (fadeToBlackCompleteTarget != null) fadeToBlackCompleteTarget.SendMessage(fadeToBlackCompleteMethod);
            }
        }
    }

    /// <summary>
    /// Snaps the object to startXPos on x, activates it, then tweens its local position to endXPos
    /// over 0.5 s with ease-in; iTween calls ResponseMethod on ResponseObject at the end only if an
    /// object was given.
    /// </summary>
    public void DoTransition_SlideOnScreen (GameObject SlideOnScreenObj, float startXPos, float endXPos, GameObject ResponseObject, string ResponseMethod)
    {
        SlideOnScreenObj.transform.localPosition = new Vector3(startXPos, SlideOnScreenObj.transform.localPosition.y, SlideOnScreenObj.transform.localPosition.z);
        SlideOnScreenObj.SetActive(true);

        Hashtable moveAMHash = new Hashtable();
        moveAMHash.Add("position", new Vector3(endXPos, SlideOnScreenObj.transform.localPosition.y, SlideOnScreenObj.transform.localPosition.z));
        moveAMHash.Add("easetype", iTween.EaseType.easeInSine);
        if (ResponseObject != null)
        {
            moveAMHash.Add("oncomplete", ResponseMethod);
            moveAMHash.Add("oncompletetarget", ResponseObject);
        }
        moveAMHash.Add("islocal", true);
        moveAMHash.Add("time", .5f);

        iTween.MoveTo(SlideOnScreenObj, moveAMHash);
    }

    public void DoTransition_SlideOffScreen (GameObject SlideOffScreenObj, float targXPos, GameObject ResponseObject, string ResponseMethod)
    {
        ObjectSlidingOffScreen = SlideOffScreenObj;
        SlideOffScreen_ResponseObj = ResponseObject;
        SlideOffScreen_ResponseMethod = ResponseMethod;

        Hashtable moveAMHash = new Hashtable();
        moveAMHash.Add("position", new Vector3(targXPos, SlideOffScreenObj.transform.localPosition.y, SlideOffScreenObj.transform.localPosition.z));
        moveAMHash.Add("easetype", iTween.EaseType.easeOutSine);
        // Completion routes back to this controller so it can deactivate the object before
        // forwarding to the caller's method.
        moveAMHash.Add("oncomplete", "DoTransition_SlideOffScreen_Completed");
        moveAMHash.Add("oncompletetarget", this.gameObject);
        moveAMHash.Add("islocal", true);
        moveAMHash.Add("time", .5f);

        iTween.MoveTo(SlideOffScreenObj, moveAMHash);
    }

    public void DoTransition_SlideOffScreen_Completed ()
    {
        ObjectSlidingOffScreen.SetActive(false);
        ObjectSlidingOffScreen = null;

        if (SlideOffScreen_ResponseObj != null)
        {
            // DontRequireReceiver lets a response object without the named method pass silently.
            SlideOffScreen_ResponseObj.SendMessage(SlideOffScreen_ResponseMethod, SendMessageOptions.DontRequireReceiver);
        }

        // Cleared so a later completion does not notify a stale caller.
        SlideOffScreen_ResponseObj = null;
        SlideOffScreen_ResponseMethod = string.Empty;
    }

    public void DoTransition_FadeToBlack (GameObject onCompleteTarget = null, string onCompleteMethod = "")
    {
        isFadingBlack = true;
        targetBlackFadeAlpha = 1f;
        fadeToBlackCompleteTarget = onCompleteTarget;
        fadeToBlackCompleteMethod = onCompleteMethod;
    }

    public void DoTransition_FadeFromBlack (GameObject onCompleteTarget = null, string onCompleteMethod = "")
    {
        // Moves the screenshot object off screen before the fader clears.
        ScreenshotObject.singleton.PlaceOffScreen();

        isFadingBlack = true;
        targetBlackFadeAlpha = 0f;
        fadeToBlackCompleteTarget = onCompleteTarget;
        fadeToBlackCompleteMethod = onCompleteMethod;
    }
}
