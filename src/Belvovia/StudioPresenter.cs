/*
 * Presents the studio building, number 3, in the building state machine. Entering spawns or
 * animates the building and pushes studio selection. StartMakingMovie turns the chosen studio,
 * genre and cast into a running movie and sends characters in after the gate closes;
 * FinishMakingMovie releases the cast. Each studio owns three consecutive spots.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

namespace Belvovia
{
	public class StudioPresenter : BuildingPresenter
	{
		public StudioBuildingView viewBuilding;
		public StudioMenuView viewMenu;
		public SkipMovieTutorialPresenter skipmovieTutorial;
        private int buildingNumber;

		public IntReactiveProperty ProgressCount = new IntReactiveProperty(0);

        [HideInInspector]
        public Studio studioChosen;
        [HideInInspector]
        public Genre genreChosen;
        public List<Talent> castChosen = new List<Talent>();
		private List<Studio> studioChosenToMovie = new List<Studio>();
		private List<Genre> genreChosenToMovie = new List<Genre>();
		private List<Talent> castChosenToMovie = new List<Talent>();
        
        [Header("Audio Clip")]
        public AudioClip ButtonSound;

        private StudioPersistence studioPersistence
		{
			get
			{
				return StudioPersistence.Instance;
			}
		}

		private SelectStudioPresenter selectStudioPresenter
		{
			get
			{
				return SelectStudioPresenter.Instance;
			}
		}
		private SelectGenrePresenter selectGenrePresenter
		{
			get
			{
				return SelectGenrePresenter.Instance;
			}
		}
		private SelectCastPresenter selectCastPresenter
		{
			get
			{
				return SelectCastPresenter.Instance;
			}
		}
		private MakingMoviePresenter makingMoviePresenter
		{
			get
			{
                return MakingMoviePresenter.Instance;
			}
		}

		public override void InitStart(Action callback)
        {
            base.InitStart(callback);
			buildingNumber = 3;
			for (int i = 0; i < spots.Length; i++)
			{
				spots[i].buildingType = BuildingType.STUDIO;
			}
            OnOpenMenu(buildingNumber, buildingNumber);
            viewBuilding.OpenGate(0);

            if (callback != null)
                callback();

        }

        public override void AnimBuilding()
        {
			// Skips the animation while any studio tap effect is still counted as progressing.
			if (TapEffectCollection.Instance.studioProgressingCount <= 0)
			{
                viewBuilding.PlayAnimation(spots, false);
            }
        }

		public override void OnEnter(Bedivere.FSM.IBFSMState previous, object customData, TransitionCause cause, TransitionType type)
		{
            // An inactive building spawns after its delay. Otherwise it animates unless the state
            // is being returned to by Pop, and non-null customData silences the building sound.
            if (!viewBuilding.gameObject.activeInHierarchy)
            {
                viewBuilding.SpawnBuilding();
            }
            else if (cause != TransitionCause.Pop)
            {
                if (customData != null)
                {
                    viewBuilding.PlayAnimation(spots, true);
                }
                else
                {
                    viewBuilding.PlayAnimation(spots, false);
                }
            }


            FSM.PushState(FSM.stateSelectStudio, TransitionType.Building);
		}

		public override void OnExit(TransitionCause cause, TransitionType type)
		{
		}

		public override void OnOpenMenu(int previous, int next)
		{
			// Opens the menu when building 3 lies within the range crossed, in either direction:
			// previous 1 and next 4 give Clamp(3, 1, 4) == 3. Equal previous and next values match
			// neither branch.
			if ((previous < next && Mathf.Clamp(buildingNumber, previous, next) == buildingNumber)
				|| previous > next && Mathf.Clamp(buildingNumber, next, previous) == buildingNumber)
			{
				viewMenu.Open();
			}
		}

		public override void OnCloseMenu()
		{
            if (FSM.buildingNumber.Value != buildingNumber)
            {
                viewMenu.Close();
            }
        }

		public void StartMakingMovie()
		{
			studioChosenToMovie.Add(studioChosen);
			genreChosenToMovie.Add(genreChosen);
			for (int i = 0; i < castChosen.Count; i++)
			{
				castChosenToMovie.Add(castChosen[i]);
			}
			// Duration grows geometrically with director level and is capped. With duration 60,
			// multiplier 1.1 and level 3, it is 60 × 1.1² = 72.6, cut to 70 if maxDuration is 70.
			float movieDuration = Database.MovieDuration[0].duration * (float)Math.Pow(Database.MovieDuration[0].durationMultiplier, PlayerPersistence.Instance.directorLevel.Value - 1);
			if (movieDuration >= Database.MovieDuration[0].maxDuration)
				movieDuration = Database.MovieDuration[0].maxDuration;
			studioChosen.StartMakingMovie(genreChosen, castChosen.ToArray(), movieDuration);
			// Every staged talent gets the first staged studio, which is studioChosen because the
			// staging lists are emptied within each call.
			for (int i = 0; i < castChosenToMovie.Count; i++)
			{
				castChosenToMovie[i].studio.Value = studioChosenToMovie[0];
			}

			// The cast is copied before the lists are cleared so that the gate callback still has
			// it.
			Talent[] tempCast = castChosenToMovie.ToArray();
			studioChosenToMovie.Clear();
			genreChosenToMovie.Clear();
			castChosenToMovie.Clear();

            viewBuilding.UseStudio(studioChosen, () =>
            {
				AfterGate(tempCast);

				studioPersistence.movieCount++;
            });
        }

		public void AfterGate(Talent[] cast)
		{
			for (int i = 0; i < cast.Length; i++)
                cast[i].character.GotoStudio(cast[i].studio.Value.studioNumber);
        }


        public void FinishMakingMovie(Talent[] featuring)
		{
			// castChosen stays filled after a movie starts and is emptied here, along with a reset
			// of the cast counter, once the movie ends.
			castChosen.Clear();
            selectCastPresenter.castCounter = 0;
			for (int i = 0; i < featuring.Length; i++)
			{
				featuring[i].studio.Value = null;
			}
		}

		public SpotView CheckStudioSpot(int studioNumber)
		{
			// Studio n owns spots 3n to 3n+2. Studio 1 checks spots 3, 4 and 5 and returns the
			// first without a character, or null when all three are taken.
			int i = studioNumber * 3;
			SpotView spot = null;

			for (int j = i; j <= i + 2; j++)
			{
				if (spots[j].character == null)
				{
					spot = spots[j];
					break;
				}
			}

			return spot;
		}

		public void OpenGate(int order)
		{
			viewBuilding.OpenGate(order);
		}

		public void CloseGate(int order)
		{
			viewBuilding.CloseGate(order);
		}

		private static StudioPresenter instance;
		public static StudioPresenter Instance
		{
			get
			{
				if (!instance)
				{
					instance = GameObject.FindObjectOfType<StudioPresenter>();
				}

				return instance;
			}
		}
	}
}
