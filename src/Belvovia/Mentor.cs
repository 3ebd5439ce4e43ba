/*
 * Runs one mentor slot: a hired store item that yields a reward each time a claim timer fills,
 * until a longer expiry timer ends the hire. Initialize builds per-slot persistence keys from id;
 * if a hire is stored, it reloads the timers and sets up the character, icon and subscriptions.
 * HireMentor starts a fresh hire. Progressing receives elapsed seconds from the tick event and
 * advances both timers, while Claimable switches between the claim button and the countdown. Timer
 * values are saved on every change, and finish timestamps taken from server time let LoadTime
 * recompute progress after the app was closed. Expired wipes the slot's saved data and asks the
 * presenter to show the expiry pop-up.
 */
using DG.Tweening;
using Newtonsoft.Json;
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Belvovia;
using Spine.Unity;

namespace Belvovia
{
  public class Mentor : MonoBehaviour
  {
    public Image Icon;
    public Text Timer;
    public IAPModel mentor;
    private CloudSavePersistence cloudSave;
    private int test;
    public string id;
    private string mentorKey;
    private string durationProgressKey;
    private string expiryProgressKey;
    private string finishDurationkey;
    private string finishExpiryKey;
    private string compensationKey;
    /// <summary>
    /// Unlike the id-based keys, this one is shared by every slot, so whichever slot saved last
    /// sets the reference time that all slots use in LoadTime.
    /// </summary>
    private string CurrentTimeKey = "player/currentTime";
    private DateTime CurrentTime;
    /// <summary>
    /// Seconds elapsed toward the next claim; the reward becomes claimable once this reaches
    /// durationTime.
    /// </summary>
    private FloatReactiveProperty durationProgress;
    /// <summary>
    /// Seconds elapsed since the hire; the mentor expires once this reaches expiryTime.
    /// </summary>
    private FloatReactiveProperty expiryProgress;
    private float durationTime;
    private float expiryTime;
    public Button ClaimBtn;
    public BoolReactiveProperty Claimable;
    public CharacterAnimation Character;
    public Transform mentorParent;
    public bool expired;

    /// <summary>
    /// Holds the subscriptions made in InitializeMentor; cleared on expiry.
    /// </summary>
    private CompositeDisposable disposable;

    public void Initialize()
    {
      cloudSave = MonoBehaviourSingleton<CloudSavePersistence>.Instance;
      mentor = null;
      disposable = new CompositeDisposable();
      mentorKey = "Mentor/" + id + "/id";
      durationProgressKey = "Mentor/" + id + "/durationprogress";
      expiryProgressKey = "Mentor/" + id + "/expiryprogress";
      finishDurationkey = "Mentor/" + id + "/finishduration";
      finishExpiryKey = "Mentor/" + id + "/finishexpiry";
      // Lies outside the Mentor/ id path, so Expired does not delete it.
      compensationKey = "Compensation/Mentor" + id;
      Claimable.Value = false;
      expiryProgress = new FloatReactiveProperty();
      durationProgress = new FloatReactiveProperty();
      durationTime = Database.World.MentorClaim;
      expiryTime = Database.World.MentorExpiry;
      mentorParent.gameObject.SetActive(false);
      ClaimBtn.transform.parent.gameObject.SetActive(false);

      #region OLD VERSION
      // Migrates a hire stored through ES2 into a compensation record that holds only the item id.
      // CompensateMentor later re-hires from that record when no current hire exists.
      if (ES2.Exists(mentorKey) && !Persistence.Exists(compensationKey))
      {
        string iapId = Utility.ObjectConversion<string>(ES2.LoadObject(mentorKey));
        TempMentor temp = new TempMentor(iapId, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
        Persistence.SaveToJson<TempMentor>(temp, compensationKey);
        Debug.Log("<color=blue>SAVE MENTOR : "+temp.key+"</color>");
      }
      #endregion

      if (Persistence.Exists(mentorKey))
      {
        string iapId = Utility.ObjectConversion<string>(Persistence.LoadObject(mentorKey));
        mentor = Array.Find(Database.IAP.ToArray(), w => w.G2U_ID == iapId);
        // LoadTime runs before InitializeMentor, so when the save-on-change subscriptions emit
        // their first value they write the restored progress rather than zero.
        LoadTime();
        InitializeMentor(mentor);
      }
    }

    public void CompensateMentor()
    {
      if(Persistence.Exists(compensationKey) && !Persistence.Exists(mentorKey))
      {
        TempMentor temp = Persistence.LoadFromJson<TempMentor>(compensationKey);
        string iapId = temp.key;
        mentor = Array.Find(Database.IAP.ToArray(), w => w.G2U_ID == iapId);
        // The compensation is reported before the hire. The hire then rewrites the mentor key, so
        // the check above fails on later calls.
        GlobalGameEvent.OnCompensation(CompensationEvent.Mentor_, mentor.G2U_ID, 1);
        HireMentor(mentor);
      }
    }

    public void HireMentor(IAPModel mentor)
    {
      this.mentor = mentor;
      expired = false;
      SaveID();
      expiryProgress.Value = 0;
      // Duration starts full, so a new hire can be claimed right away, while expiry counts up from
      // zero.
      durationProgress.Value = durationTime;
      // Only the expiry finish time is stored here. Until the first Claim writes a duration finish
      // time, LoadTime uses the saved duration progress instead.
      SaveFinishExpiry();
      Claimable.Value = true;
      InitializeMentor(mentor);
      cloudSave.SendToServer();
    }

    private void InitializeMentor(IAPModel mentor)
    { 
      this.mentor = mentor;
      SaveID();
      // The character is placed at the origin of mentorParent, scaled by 192, and starts looping
      // the idle animation on track 0.
      Character = Utility.InstantiateMentor(mentor.G2U_ID);
      Character.transform.SetParent(mentorParent);
      Character.transform.localPosition = new Vector3(0, 0, 0);
      Character.transform.localScale = new Vector3(192, 192, 192);
      Character.anim.state.SetAnimation(0, "idle", true);
      Icon.sprite = Utility.GetIcon("Icon/Store/"+mentor.G2U_ID);

      // UniRx reactive properties emit their current value on subscribe, so both progress values
      // are saved as soon as this runs and again on every change, which includes every tick.
      durationProgress.Subscribe(_ => SaveDurationProgress())
          .AddTo(disposable);
      expiryProgress.Subscribe(_ => SaveExpiryProgress())
          .AddTo(disposable);

      FSM.Instance.isMenuSection.Subscribe(w => OpenCloseMenu(w))
        .AddTo(disposable);

      // When true, the claim button shows and the countdown hides; when false, the reverse.
      Claimable.Subscribe(w => {
        ClaimBtn.transform.parent.gameObject.SetActive(w);
        Timer.transform.parent.gameObject.SetActive(!w);
      }).AddTo(disposable);

      ClaimBtn.OnClickAsObservable()
          .Subscribe(_ => Confirm())
          .AddTo(disposable);
      mentorParent.gameObject.SetActive(true);
    }

    private void OpenCloseMenu(bool menu)
    {
      if (menu)
      {
        // An open menu doubles the size of the timer and claim button and lifts the button to
        // local y 292. Closing restores scale 1 and y 224.2.
        Timer.transform.parent.DOScale(new Vector3(2f, 2f, 2f), 0.4f);
        ClaimBtn.transform.parent.DOScale(new Vector3(2f, 2f, 2f), 0.4f);
        ClaimBtn.transform.parent.DOLocalMoveY(292, 0.4f);
      }
      else {
        Timer.transform.parent.DOScale(new Vector3(1f, 1f, 1f), 0.4f);
        ClaimBtn.transform.parent.DOScale(new Vector3(1f, 1f, 1f), 0.4f);
        ClaimBtn.transform.parent.DOLocalMoveY(224.2f, 0.4f);
      }
    }

    public void Progressing(float deltaTime)
    {
      // While a reward waits to be claimed the claim timer stops, but the expiry timer keeps
      // running. Example: durationTime 60, progress 59.5 and a delta of 1 give 60.5, which makes
      // the reward claimable.
      if (!Claimable.Value)
      {
        durationProgress.Value += deltaTime;
        CalculateProgressBar(durationProgress.Value, durationTime);
        CheckIfClaimable();
      }
      expiryProgress.Value += deltaTime;
      CheckIfExpired();
    }

    private void CheckIfClaimable()
    {
      if (durationProgress.Value >= durationTime)
      {
        Claimable.Value = true;
      }
    }

    public void Confirm()
    {
      FSM.Instance.PushState(FSM.Instance.statePopUpMentorClaim, TransitionType.PopUp, this);
    }

    public void Claim()
    {
      // The reward type picks the bonus effect, and each effect starts at the claim pop-up
      // button's position. A claim type other than these three pays nothing but still restarts the
      // timer.
      if (mentor.claimType == RewardTypes.COIN)
      {
        Belvovia.Bonus.BonusPresenter.Instance.AppearBonus_RainingCoin(
          StoreTablePresenter.Instance.GetWorthCoin(mentor.rewardBase)
          , ItemTypes.STORE
          , mentor.itemName
          , Belvovia.PopUp.MentorClaimPopUpPresenter.Instance.view.ClaimBtn.transform.position);
      }
      else if (mentor.claimType == RewardTypes.GEMS)
      {
        Belvovia.Bonus.BonusPresenter.Instance.AppearBonusGem_store(mentor.rewardBase
          , mentor.itemName
          , Belvovia.PopUp.MentorClaimPopUpPresenter.Instance.view.ClaimBtn.transform.position
          , ItemTypes.STORE
          );
      }
      else if (mentor.claimType == RewardTypes.POINT)
      {
        Belvovia.Bonus.BonusPresenter.Instance.AppearBonusStar(mentor.rewardBase
          , ItemTypes.STORE
          , mentor.itemName
          , Belvovia.PopUp.MentorClaimPopUpPresenter.Instance.view.ClaimBtn.transform.position
          );
      }
      // Restarting at zero and then storing a finish time of server time plus durationTime lets
      // LoadTime restore the countdown later.
      durationProgress.Value = 0;
      Character.Action();
      SaveFinishDuration();
      Claimable.Value = false;      

    }

    private void CheckIfExpired()
    {
      if (expiryProgress.Value >= expiryTime)
      {
        Expired();
      }
    }

    public void Expired()
    {
      // Clear disposes the subscriptions but keeps the container usable for a later hire.
      if (!disposable.IsDisposed)
      {
        disposable.Clear();
      }
      TimeManager.onTickE -= Progressing;
      Persistence.Delete(expiryProgressKey);
      Persistence.Delete(durationProgressKey);
      Persistence.Delete(finishExpiryKey);
      Persistence.Delete(finishDurationkey);
      Persistence.Delete(mentorKey);
      expired = true;
      Debug.Log("<color=orange>expired</color>");
      mentorParent.gameObject.SetActive(false);
      // The presenter opens the expiry pop-up and frees the slot.
      MentorPresenter.Instance.checkExpired();
    }

    private void CalculateProgressBar(float progress, float time)
    {
      // Shows the remaining seconds; for example, 3600 total with 3000 elapsed formats 600.
      Timer.text = Utility.ToTime(time - progress);
    }

    private void LoadTime()
    {
      // When a reference time and a finish time are both saved, progress is the total minus the
      // time left between them. If the reference is at or past the finish, the timer is full.
      // Example: durationTime 3600 and a finish 600 s after the reference give progress 3000.
      if (Persistence.Exists(CurrentTimeKey) && Persistence.Exists(finishDurationkey))
      {
        CurrentTime = Utility.ObjectConversion<System.DateTime>(Persistence.LoadObject(CurrentTimeKey));
        System.DateTime parseTemp = Utility.ObjectConversion<System.DateTime>(Persistence.LoadObject(finishDurationkey));
        if (System.DateTime.Compare(CurrentTime, parseTemp) >= 0)
        {
          durationProgress.Value = durationTime;
        }
        else
        {
          TimeSpan remainTime = parseTemp - CurrentTime;
          durationProgress.Value = durationTime - (float)remainTime.TotalSeconds;
        }
      }
      else
      {
        // Without those timestamps, the last saved float is used as it is.
        durationProgress.Value = Utility.ObjectConversion<float>(Persistence.LoadObject(durationProgressKey));
        SaveDurationProgress();
      }

      if (Persistence.Exists(CurrentTimeKey) && Persistence.Exists(finishExpiryKey))
      {
        CurrentTime = Utility.ObjectConversion<System.DateTime>(Persistence.LoadObject(CurrentTimeKey));
        System.DateTime parseTemp = Utility.ObjectConversion<System.DateTime>(Persistence.LoadObject(finishExpiryKey));
        if (System.DateTime.Compare(CurrentTime, parseTemp) >= 0)
        {
          expiryProgress.Value = expiryTime;
        }
        else
        {
          TimeSpan remainTime = parseTemp - CurrentTime;
          expiryProgress.Value = expiryTime - (float)remainTime.TotalSeconds;
        }
      }
      else
      {
        expiryProgress.Value = Utility.ObjectConversion<float>(Persistence.LoadObject(expiryProgressKey));
        SaveExpiryProgress();
      }
    }

    private void SaveID()
    {
      Persistence.SaveToString<string>(mentor.G2U_ID, mentorKey);

    }

    private void SaveDurationProgress()
    {
      Persistence.SaveToString<float>(durationProgress.Value, durationProgressKey);
    }

    private void SaveExpiryProgress()
    {
      Persistence.SaveToString<float>(expiryProgress.Value, expiryProgressKey);
    }

    private void SaveFinishDuration()
    {
      TimeManager.Instance.getServerTime(saveFinishDuration);
    }

    /// <summary>
    /// Server-time callback. On failure nothing is written and the earlier timestamps stay. The
    /// finish time is server time plus the seconds still missing.
    /// </summary>
    private void saveFinishDuration(bool success, DateTime? timeTemp)
    {
        if (success)
        {
            CurrentTime = timeTemp.Value;
            Persistence.SaveToString<DateTime>(CurrentTime, CurrentTimeKey);
            Persistence.SaveToString<DateTime>(timeTemp.Value.AddSeconds(durationTime - durationProgress.Value), finishDurationkey);
        }
    }

    public void SaveFinishExpiry()
    {
      TimeManager.Instance.getServerTime(saveFinishExpiry);
    }

    private void saveFinishExpiry(bool success, DateTime? timeTemp)
    {
         if (success)
        {
            CurrentTime = timeTemp.Value;
            Persistence.SaveToString<DateTime>(CurrentTime, CurrentTimeKey);
            Persistence.SaveToString<DateTime>(timeTemp.Value.AddSeconds(expiryTime - expiryProgress.Value), finishExpiryKey);
        }
    }

    [Serializable]
    public struct TempMentor
    {
      public string key;
      public string mentorId;
      public string duration;
      public string expiry;
      public string finishDuration;
      public string finishExpiry;

      public TempMentor(string inKey, string inId, string inDuration, string inExpiry, string inFinishDur, string inFinishExp)
      {
        mentorId = inId;
        key = inKey;
        duration = inDuration;
        expiry = inExpiry;
        finishDuration = inFinishDur;
        finishExpiry = inFinishExp;
      }
    }
  }

}
