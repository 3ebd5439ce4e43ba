/*
 * Owns the fixed set of mentor slots. It initializes each slot on awake, attaches their
 * Progressing handlers to the tick event once, fills the first free slot on a purchase and shows
 * the expiry pop-up for expired slots. checkExpired runs after initialization, whenever
 * TimeManager's unpause event fires and after each purchase.
 */
using Belvovia;
using Belvovia.PopUp;
using System;
using UnityEngine;
using UniRx;

namespace Belvovia
{
  public class MentorPresenter : MonoBehaviour, InitializerAwake
  {
    public Mentor[] mentors;
    private bool initTimer;

    private MentorExpiryPopUpPresenter expiryPopUp { get { return MentorExpiryPopUpPresenter.Instance; } }

    public void InitAwake(Action callback)
    {
      Initialize(callback);
    }

    private void Initialize(Action callback = null)
    {
      expiryPopUp.Initialize();
      for (int i = 0; i < mentors.Length; i++)
      {
        mentors[i].Initialize();
      }
      checkExpired();
      TimeManager.unPauseEvent += checkExpired;
      if (callback != null) callback();
    }

    public void InitializeTimer()
    {
      // The flag keeps repeated calls from subscribing the same handlers twice, which would
      // advance each timer twice per tick.
      if (!initTimer)
      {
        for (int i = 0; i < mentors.Length; i++)
        {
          TimeManager.onTickE += mentors[i].Progressing;
        }
        initTimer = true;
      }
    }
    
    public void checkExpired()
    {
      for (int i = 0; i < mentors.Length; i++)
      {
        if (mentors[i].mentor != null)
        {
          // Only one pop-up opens at a time. The first expired slot opens it, its mentor is
          // cleared so the slot counts as free, and the loop stops; any other expired slots wait
          // for a later call.
          if (mentors[i].expired && !expiryPopUp.expiryPopUpOpened)
          {
            expiryPopUp.Open(mentors[i].mentor);
            mentors[i].mentor = null;
            return;
          }
        }
      }
    }
    public void BuyMentor(IAPModel mentor)
    {
      for (int i = 0; i < mentors.Length; i++)
      {
        // A slot is free when its mentor is null; if every slot is taken, nothing is hired.
        if (mentors[i].mentor == null)
        {
          mentors[i].HireMentor(mentor);
          break;
        }
      }
      checkExpired();
    }

    private static MentorPresenter instance;
    public static MentorPresenter Instance
    {
      get
      {
        if (!instance)
        {
          instance = FindObjectOfType<MentorPresenter>();
        }
        return instance;
      }
    }
  }
}
