/*
 * Plays an intro story as a run of StoryAnimationView panels across two pages, then opens the
 * game. Each panel advances on a 3.5 second timer or on a tap. animatePage runs as a coroutine
 * tagged "anim", and a tap kills that tag before advancing, so the pending timed advance cannot
 * fire as well. Index 9 is the break between the pages: tapping there runs finishPage, which
 * closes page one and shows page2. The last index plays a lightning effect before changeScene
 * hands off to the game.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using I2.Loc;
using MovementEffects;
using UniRx;

namespace Belvovia.Story
{
    public class StoryAnimation : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public StoryAnimationView[] animSequence;
        /// <summary>
        /// Index of the view currently open in animSequence; AnimatePage increments it before
        /// starting the next view.
        /// </summary>
        public int counter;
        public GameObject page2;
        public GameObject story;
        public GameObject handNext;
        public GameObject[] border;
        public Animator anim;
        public AudioSource source;
        public AudioClip popOutSound;
        public AudioClip thunderSound;
        public Button skipBtn;
        public Text skipText;

        /// <summary>
        /// Cleared on each accepted press and set again on pointer up, so one press advances the
        /// story at most once.
        /// </summary>
        private bool canTap = true;
        private string skipStoryKey = "player/skipStory";
        // Use this for initialization

        private void Start()
        {
            handNext.SetActive(false);

            skipText.text = LocalizationManager.GetTermTranslation("Extra/SKIP");

            skipBtn.OnClickAsObservable().Subscribe(_ => skipStory());

            Timing.RunCoroutine(animatePage(0), "anim");
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (canTap)
            {
                // At index 9 the timer no longer advances, so only a tap moves on to page two.
                if (counter != 9)
                {
                    Timing.KillCoroutines("anim");
                    handNext.SetActive(false);

                    if (counter + 1 < animSequence.Length)
                    {
                        AnimatePage();
                    }
                    else if (counter + 1 == animSequence.Length)
                    {
                        counter++;
                        source.PlayOneShot(thunderSound);

                        for (int i = 0; i < border.Length; i++)
                        {
                            border[i].SetActive(false);
                        }

                        anim.Play("Lighting");

                        // changeScene runs without the "anim" tag, so later KillCoroutines("anim")
                        // calls cannot cancel it.
                        Timing.RunCoroutine(changeScene(false));
                    }
                }
                else
                {
                    Timing.KillCoroutines("anim");

                    finishPage();
                }

                canTap = false;
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            canTap = true;
        }

        IEnumerator<float> delayTap()
        {
            yield return Timing.WaitForSeconds(1.0f);

            canTap = true;
        }

        void skipStory()
        {
            Timing.KillCoroutines("anim");
            // Passing true skips the 1.1 second wait; the skip flag is saved after the hand-off
            // has started.
            Timing.RunCoroutine(changeScene(true));
            Persistence.SaveToString(true, skipStoryKey);
        }

        IEnumerator<float> animatePage(int index)
        {
            // The previous view is snapped to its end state, so a tap made mid-animation never
            // leaves it half drawn. Index 0 and index 10, the first view after page2 opens, have
            // no previous view to settle.
            if (index != 0 && index != 10)
            {
                animSequence[index - 1].Skip();
            }

            if(index == 2)        
            {
                skipBtn.gameObject.SetActive(true);
            }

            animSequence[index].Open();

            source.PlayOneShot(popOutSound);
            yield return Timing.WaitForSeconds(3.5f);

            // Reached only if no tap killed this coroutine during the wait.
            if (counter != 9 && counter + 1 < animSequence.Length)
            {
                AnimatePage();
            }
            else if (counter + 1 == animSequence.Length)
            {
                counter++;
                anim.Play("Lighting");
                source.PlayOneShot(thunderSound);
                Timing.RunCoroutine(changeScene(false));
            }
        }

        IEnumerator<float> changeScene(bool skip = false)
        {
            var delay = 0f;

            GlobalGameEvent.OnProgressionTrigger(ProgressionEvent.StoryPage2);
            if (!skip)
            {
                // Gives the lightning animation time to play before the game opens.
                delay = 1.1f;
            }

            yield return Timing.WaitForSeconds(delay);

            source.Stop();
            PlayerPersistence.Instance.OpenGame();
            story.SetActive(false);
        }

        void AnimatePage()
        {
            counter++;
            Timing.RunCoroutine(animatePage(counter), "anim");
        }

        void finishPage()
        {
            handNext.SetActive(false);

            // Only views 0 through 4 are hidden here.
            for (int i = 0; i < 5; i++)
            {
                animSequence[i].gameObject.SetActive(false);
            }

            GlobalGameEvent.OnProgressionTrigger(ProgressionEvent.StoryPage1);
            anim.Play("Page1Close");
            page2.SetActive(true);
            AnimatePage();
        }
    }
}
