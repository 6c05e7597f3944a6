/*
 * Types text into a UI Text one character at a time, with extra pauses after punctuation, an
 * optional blip sound and word wrap. It is not a MonoBehaviour, so DisplayDialogue has to be run
 * through some component's StartCoroutine. Callers poll finished and then call Finish to clear the
 * text and, if remove is set, hide the box that Setup showed.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class DialogueDisplayer {
    public GameObject dBoxObj;
    public Text dialogueBox;

    string empty = "";

    [HideInInspector]
    public bool finished;
    float speed = 0.3f;

    AudioSource sound;
    bool remove;
    bool skipPause;

    /// <summary>
    /// Wrap width. Counting starts at the speaker name's length, so with the default "#" a newline
    /// follows the first space at or after 53 typed characters.
    /// </summary>
    int maxCharsPerLine = 54;

    /// <summary>
    /// The blip plays every soundSkip + 1 characters; 0 means every character.
    /// </summary>
    int soundSkip = 0;

    bool doNotClear;

    public DialogueDisplayer (GameObject dboxObj, Text dboxTextObj, bool removeBoxWhenDone, AudioSource soundSource) {
        dBoxObj = dboxObj;
        dialogueBox = dboxTextObj;
        remove = removeBoxWhenDone;
        sound = soundSource;
    }

    public DialogueDisplayer (GameObject dboxObj, Text dboxTextObj, bool removeBoxWhenDone) {
        dBoxObj = dboxObj;
        dialogueBox = dboxTextObj;
        remove = removeBoxWhenDone;
        sound = null;
    }

    public void Setup () {
        finished = false;
        if (remove) {
            dBoxObj.SetActive(true);
        }
    }

    public void Finish () {
        dialogueBox.text = empty;

        if (remove) {
            dBoxObj.SetActive(false);
        }

        finished = false;
    }

    public IEnumerator DisplayDialogue(string text, string name="#") {
        
        finished = false;
        if (!doNotClear) {
            dialogueBox.text = "";
        }

        char[] strArr = text.ToCharArray();

        int sCount = 0;
        int charCount = 0;

        int i = 0;

        charCount += name.Length;

        foreach(char c in strArr) {
            dialogueBox.text += c;

            if (!skipPause) {
                if (c == '.' || c == '!' || c == '?') {
                    // The bounds check keeps strArr[i+1] in range, so there is no pause at the end
                    // of the text or before a closing quote or bracket.
                    if (i != strArr.Length - 1 && strArr[i+1] != '\"' && strArr[i+1] != ']') {
                        yield return new WaitForSeconds(0.33f);
                    }
                } else if (c == ',' || c == ';' || c == ':') {
                    yield return new WaitForSeconds(0.2f);
                }
            }

            i += 1;
            sCount -= 1;
            charCount += 1;


            if (sound != null) {
                // Periods never trigger the blip.
                if (sCount < 0 && c != '.') {
                    sound.Play();
                    sCount = soundSkip;
                }
            }

            if (charCount >= maxCharsPerLine && c == ' ') {
                dialogueBox.text += "\n";
                charCount = 0;
            }

            yield return new WaitForSeconds(speed);
        }

        finished = true;
        // skipPauses lasts for one line only.
        skipPause = false;
        yield return null;
    }

    public void SetSpeed (float s) {
        speed = s;
    }

    public void SetSoundSource (AudioSource soundSource) {
        sound = soundSource;
    }

    public void SetSound (AudioClip s) {
        sound.clip = s;
    }

    public void SetSoundSkip (int s) {
        soundSkip = s;
    }

    public void SetMaxCharsPerLine (int m) {
        maxCharsPerLine = m;
    }

    public void skipPauses () {
        skipPause = true;
    }

    public void DoNotClear () {
        doNotClear = true;
    }

    public void EnableClearing () {
        doNotClear = false;
    }
}
