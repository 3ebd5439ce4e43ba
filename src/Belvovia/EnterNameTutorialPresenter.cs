/*
 * Drives the name-entry tutorial for a player with zero movies and no saved tutorial key. It opens
 * the top UI, closes its primary and secondary bars and hides the studio building. It then picks a
 * flow from the saved skip-story flag. The short flow asks for the name at once and starts the
 * make-movie tutorial after confirmation. The full flow advances a counter through conversation
 * pages on each panel tap. Both flows enable the name button only for non-empty input and share
 * one CompositeDisposable, which finish disposes.
 */
using UnityEngine;
using MovementEffects;
using UniRx;

namespace Belvovia
{
    public class EnterNameTutorialPresenter : MonoBehaviour
    {
        PlayerPersistence player
        {
            get { return PlayerPersistence.Instance; }
        }

        public EnterNameTutorialView view;
        private string tutorialKey = "tutorial/entername";
        private string skipStoryKey = "player/skipStory";
        public MakeMovieTutorialPresenter makeMovieTutorial;

        CompositeDisposable disposable = new CompositeDisposable();

        public void CheckTutorial()
        {
            // Both conditions must hold; a player who has made a movie never sees this tutorial.
            if (player.movieCount.Value == 0 && !Persistence.Exists(tutorialKey))
            {
                bool SkipStory = false;

                disposable.Clear();

                TopUIPresenter.Instance.Open();
                TopUIPresenter.Instance.PrimaryClose();
				TopUIPresenter.Instance.SecondaryClose();
                view.pageTutorialOpen();

                if (Persistence.Exists(skipStoryKey))
                {
                    // The flag is read only if it was saved; otherwise it stays false and the full
                    // story plays.
                    SkipStory = Persistence.LoadFromString<bool>(skipStoryKey);
                }
				
				if (SkipStory)
				{
					view.WakeUp(true);

					view.field.OnValueChangedAsObservable().Subscribe
					(
                        w =>
						{
							// An empty field disables the confirm button, so an empty name cannot
							// be stored.
							if (w == string.Empty)
							{
								view.nameBtn.interactable = false;
							}
							else
							{
								view.nameBtn.interactable = true;
							}
						}
                    ).AddTo(disposable);

                    view.nameBtn.OnClickAsObservable().Subscribe(_ =>
                    {
                        // The name comes from the inputField text, not from the InputField whose
                        // changes toggle the button.
                        player.name.Value = view.inputField.text;
                        view.AskName(true);
                        SaveTutorial();
                        finish();
                        makeMovieTutorial.StartTutorial();

                    }).AddTo(disposable);
                }
				else
				{
					// Captured by both handlers: confirming the name and each panel tap advance
					// it, and its value picks the page. Tap 1 reaches 1 (vignette, then
					// tutorial_1), tap 2 reaches 2 (name prompt), confirming reaches 3, and taps
					// go on up to 10, which ends the talk.
					var counter = 0;
					view.WakeUp(false);
	                         
					view.skipTextBtn.OnClickAsObservable().Subscribe(_ =>
					{
						view.skipText();
					}).AddTo(disposable);

					view.field.OnValueChangedAsObservable().Subscribe
					(
                        w =>
						{
							if (w == string.Empty)
							{
								view.nameBtn.interactable = false;
							}
							else
							{
								view.nameBtn.interactable = true;
							}
						}
                    ).AddTo(disposable);

                    view.nameBtn.OnClickAsObservable().Subscribe(_ =>
                    {
                        player.name.Value = view.inputField.text;
                        // Confirming the name counts as a step, so the page after the prompt is
                        // tutorial_3, which is formatted with the new name.
                        counter += 1;
                        SaveTutorial();
                        view.AskName(true);
                        view.StartConvo(counter);
                    }).AddTo(disposable);

                    view.bigConvoPanelBtn.OnClickAsObservable().Subscribe(_ =>
                    {
                       
                        counter += 1;
                        // Disabled on every tap; the view enables it again only after the page is
                        // fully shown and delaySkip has passed, so rapid taps cannot skip pages.
                        view.bigConvoPanelBtn.interactable = false;

                        // On the tenth step the bubble closes, subscriptions are disposed and the
                        // make-movie tutorial starts.
                        if (counter >= 10)
                        {
                            view.CloseText();
                            finish();
                            makeMovieTutorial.StartTutorial();
                        }
                        else
                        {
                            // The director flag makes StartConvo show the player's name as
                            // speaker; for 1 it also makes vignetteAnim open tutorial_1.
                            if (counter == 4 || counter == 1 || counter == 5 || counter == 7 || counter == 9)
                            {
                                view.StartConvo(counter, true);
                            }
                            else
                            {
                                view.StartConvo(counter);
                            }
                        }

                    }).AddTo(disposable);

				}


            
            }
            else
            {
                // When the tutorial is not due, only the vignette is hidden.
                view.vignettePanel.gameObject.SetActive(false);
            }
        }

        private void finish()
        {
            view.Finish();
            view.vignettePanel.gameObject.SetActive(false);
            if (!disposable.IsDisposed)
                disposable.Dispose();
        }

        void SaveTutorial()
        {
            Persistence.SaveToString<bool>(true, tutorialKey);
        }
    }
}
