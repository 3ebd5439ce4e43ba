/*
 * Drives the settings side panel: it restores the sound-effect, music and notification switches
 * from persistent storage, applies them to the audio sources and button visuals, and saves each
 * change back. InitAwake replaces the base disposables and then runs Initialize, which reads the
 * three stored booleans. OnEnter opens the panel and subscribes every button, and OnExit clears
 * those subscriptions and closes the panel, so the two must be called in pairs. Each toggle flips
 * its flag, updates the mute state, colour and localized ON/OFF label, and then persists the new
 * flag.
 */
using System;
using UnityEngine.Purchasing;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Bedivere.FSM;

namespace Belvovia{
	public class SettingPanelPresenter : SidePanelPresenter, IBFSMState, InitializerAwake {
	    public SettingPanelView view;
	    public CreditPanelView creditView;
	    public AudioSource sfxSource;
		public AudioSource sfxLoopedSource;
		public AudioSource bgmSource;
		/// <summary>
		/// Set lazily by Instance: the first access while it is null searches the scene with
		/// FindObjectOfType, and later accesses reuse the result.
		/// </summary>
		private static SettingPanelPresenter instance;
		public static SettingPanelPresenter Instance
		{
			get
			{
				if (!instance)
		            instance = FindObjectOfType<SettingPanelPresenter>();
		        return instance;
			}
		}

		/// <summary>
		/// Holds the button subscriptions made in OnEnter. It is separate from the base class's
		/// disposables, which carry the back-button and background subscriptions that OpenView
		/// adds.
		/// </summary>
		public UniRx.CompositeDisposable disposable = new UniRx.CompositeDisposable();
		/// <summary>
		/// In-memory mirrors of the three settings. Each starts true, which matches the default
		/// Initialize applies when no value is stored.
		/// </summary>
		private bool sfxSound = true;
		private bool bgmSound = true;
		private bool notification = true;

		/// <summary>
		/// The toggle methods save under these keys and Initialize reads from them, so renaming one
		/// leaves previously saved values unread.
		/// </summary>
		private String bgmKey = "Setting/BGM";
		private String sfxKey = "Setting/SFX";
		private String notifKey = "Setting/Notification";

		/// <summary>
		/// Gives OpenView a fresh base container before Initialize runs.
		/// </summary>
		public void InitAwake(Action callback){
			this.disposables = new UniRx.CompositeDisposable();
			this.Initialize(callback);
		}

	    /// <summary>
	    /// A stored value decides ON or OFF for each setting, and a missing one defaults to ON. For
	    /// example, a stored false under the SFX key sets sfxSound false, mutes both sfxSource and
	    /// sfxLoopedSource, and shows the disable colour with the OFF label. The callback runs
	    /// last, after the view is initialized.
	    /// </summary>
	    public void Initialize(Action callback = null) {
			this.creditView.Initialize();
			if(Persistence.Exists(sfxKey)){
		    	if(Persistence.LoadObject(sfxKey).ObjectConversion<bool>()){
			    	sfxSound = true;
					this.sfxSource.mute = this.sfxLoopedSource.mute = false;
					this.view.SFXText.color = this.view.sfxSetting.image.color = this.view.EnableButton;
					this.view.SFXText.text = I2.Loc.LocalizationManager.GetTermTranslation("Extra/ON");
			    }else{
			    	sfxSound = false;
					this.sfxSource.mute = this.sfxLoopedSource.mute = true;
		    		this.view.SFXText.color = this.view.sfxSetting.image.color = this.view.DisableButton;
					this.view.SFXText.text = I2.Loc.LocalizationManager.GetTermTranslation("Extra/OFF");
			    }
			}else{
				sfxSound = true;
				this.sfxSource.mute = this.sfxLoopedSource.mute = false;
				this.view.SFXText.color = this.view.sfxSetting.image.color = this.view.EnableButton;
				this.view.SFXText.text = I2.Loc.LocalizationManager.GetTermTranslation("Extra/ON");
			}

			// At startup the notification setting only sets the flag and the visuals; no
			// notification is cancelled here.
			if(Persistence.Exists(notifKey)){
		    	if(Persistence.LoadObject(notifKey).ObjectConversion<bool>()){
			    	notification = true;
		    		this.view.NotifText.color = this.view.notifBtn.image.color = this.view.EnableButton;
					this.view.NotifText.text = I2.Loc.LocalizationManager.GetTermTranslation("Extra/ON");
			    }else{
			    	notification = false;
		    		this.view.NotifText.color = this.view.notifBtn.image.color = this.view.DisableButton;
					this.view.NotifText.text = I2.Loc.LocalizationManager.GetTermTranslation("Extra/OFF");
			    }
			}else{
				notification = true;
	    		this.view.NotifText.color = this.view.notifBtn.image.color = this.view.EnableButton;
				this.view.NotifText.text = I2.Loc.LocalizationManager.GetTermTranslation("Extra/ON");
			}

			if(Persistence.Exists(bgmKey)){
		    	if(Persistence.LoadObject(bgmKey).ObjectConversion<bool>()){
			    	bgmSound = true;
			    	bgmSource.mute = false;
		    		this.view.BGMText.color = this.view.bgmSetting.image.color = this.view.EnableButton;
					this.view.BGMText.text = I2.Loc.LocalizationManager.GetTermTranslation("Extra/ON");
			    }else{
			    	bgmSound = false;
			    	bgmSource.mute = true;
		    		this.view.BGMText.color = this.view.bgmSetting.image.color = this.view.DisableButton;
					this.view.BGMText.text = I2.Loc.LocalizationManager.GetTermTranslation("Extra/OFF");
			    }
			}else{
				bgmSound = true;
				bgmSource.mute = false;
	    		this.view.BGMText.color = this.view.bgmSetting.image.color = this.view.EnableButton;
				this.view.BGMText.text = I2.Loc.LocalizationManager.GetTermTranslation("Extra/ON");
			}
				
	    	this.InitializeView(this.view);
			if(callback != null){
				callback();
			}
	    }

	    /// <summary>
	    /// The subscriptions are created again on every entry, so OnExit must clear disposable.
	    /// Without that, handlers would stack up, and one click would toggle a setting twice,
	    /// leaving it unchanged.
	    /// </summary>
	    public void OnEnter(IBFSMState previous, object customData, TransitionCause cause, TransitionType type) {
			this.OpenView(this.view);
			// Keeps the credits view closed whenever the settings panel opens.
			this.creditView.Close();

			//SFX onclick
			this.view.sfxSetting.OnClickAsObservable()
				.Subscribe(_ => {
						sfxOnOff();
					})
					.AddTo(this.disposable);

			//Notification onclick
			this.view.notifBtn.OnClickAsObservable()
				.Subscribe(_ => {
						notifOnOff();
					})
					.AddTo(this.disposable);

			//BGM onclick
			this.view.bgmSetting.OnClickAsObservable()
				.Subscribe(_ => {
						bgmOnOff();
					})
					.AddTo(this.disposable);


			this.view.moreGamesBtn.OnClickAsObservable()
				.Subscribe(_ => {
						MonoBehaviourSingleton<CrossPromote.CrossPromoteManager>.Instance.OnShowMoreGameClicked();
					})
					.AddTo(this.disposable);

			this.view.supportBtn.OnClickAsObservable()
				.Subscribe(_ => {
						SendSupportEmail();
					})
					.AddTo(this.disposable);
		

			this.view.rateUs.OnClickAsObservable()
				.Subscribe(_ => {
						RateUs();
					})
					.AddTo(this.disposable);

			this.view.restorePurchase.OnClickAsObservable()
				.Subscribe(_ => {
						FSM.Instance.GoToClearState(FSM.Instance.statePopUpError, TransitionType.PopUp, null);
					})
					.AddTo(this.disposable);

			this.view.creditSetting.OnClickAsObservable()
				.Subscribe(_ => {
						creditView.Open();
						SoundEffect.Instance.PlaySound(ButtonClick);
					})
					.AddTo(this.disposable);

	    }

	    /// <summary>
	    /// Clears this class's subscriptions first; CloseView then clears the base ones and plays
	    /// the slide-out.
	    /// </summary>
	    public void OnExit(TransitionCause cause, TransitionType type) {
			this.disposable.Clear();
			this.CloseView(this.view);
	    }

		public void RateUs()
		{
			PopUp.RateUsPresenter.Instance.RateUs();
		}
		/// <summary>
		/// Builds a mailto link with the app version in the subject and the device model, OS,
		/// device type and version below a separator in the body. The platform's mail handler opens
		/// it.
		/// </summary>
		public void SendSupportEmail()
		{
			string email = "support@studio.example";
			string subject = MyEscapeURL("Customer Feedback | " + Application.version);
			string body = MyEscapeURL("Please Enter your message here\n\n\n\n______\n Model: " + SystemInfo.deviceModel + "\n OS: " + SystemInfo.operatingSystem +
			                          "\n Type: " + SystemInfo.deviceType + "\n Game Version: " + Application.version);
			Application.OpenURL("mailto:" + email + "?subject=" + subject + "&body=" + body);
		}

		static string MyEscapeURL (string url)
		{
			return WWW.EscapeURL(url).Replace("+","%20");
		}

		/// <summary>
		/// Both effect sources share one mute state, and every click flips the flag and persists
		/// it.
		/// </summary>
		public void sfxOnOff(){
			SoundEffect.Instance.PlaySound(ButtonClick);
			if(sfxSound){
				sfxSound = false;
				this.sfxSource.mute = this.sfxLoopedSource.mute = true;
				this.view.SFXText.color = this.view.sfxSetting.image.color = this.view.DisableButton;
				this.view.SFXText.text = I2.Loc.LocalizationManager.GetTermTranslation("Extra/OFF");
			}else{
				sfxSound = true;
				this.sfxSource.mute = this.sfxLoopedSource.mute = false;
				this.view.SFXText.color = this.view.sfxSetting.image.color = this.view.EnableButton;
				this.view.SFXText.text = I2.Loc.LocalizationManager.GetTermTranslation("Extra/ON");
			}
			saveSFXSetting();
		}

		/// <summary>
		/// Turning notifications off cancels all pending local notifications at once; turning them
		/// on only records the flag.
		/// </summary>
		public void notifOnOff(){
			SoundEffect.Instance.PlaySound(ButtonClick);
			if(notification){
				notification = false;
				LocalNotifManager.Instance.CancelAllNotification();
				this.view.NotifText.color = this.view.notifBtn.image.color = this.view.DisableButton;
				this.view.NotifText.text = I2.Loc.LocalizationManager.GetTermTranslation("Extra/OFF");
			}else{
				notification = true;
				this.view.NotifText.color = this.view.notifBtn.image.color = this.view.EnableButton;
				this.view.NotifText.text = I2.Loc.LocalizationManager.GetTermTranslation("Extra/ON");
			}
			saveNotifSetting();
		}

		/// <summary>
		/// Unmuting also calls Play, so the music restarts even if the source was stopped while
		/// muted.
		/// </summary>
		public void bgmOnOff(){
			SoundEffect.Instance.PlaySound(ButtonClick);
			if(bgmSound){
				bgmSound = false;
				bgmSource.mute = true;
				this.view.BGMText.color = this.view.bgmSetting.image.color = this.view.DisableButton;
				this.view.BGMText.text = I2.Loc.LocalizationManager.GetTermTranslation("Extra/OFF");
			}else{
				bgmSound = true;
				bgmSource.mute = false;
				this.view.BGMText.color = this.view.bgmSetting.image.color = this.view.EnableButton;
				bgmSource.Play();
				this.view.BGMText.text = I2.Loc.LocalizationManager.GetTermTranslation("Extra/ON");
			}
			saveBGMSetting();
		}

		/// <summary>
		/// Each save writes the current flag at once, so the stored value matches the last toggle.
		/// </summary>
		public void saveSFXSetting(){
			Persistence.SaveToString<bool>(sfxSound,sfxKey);
		}

		public void saveBGMSetting(){
			Persistence.SaveToString<bool>(bgmSound,bgmKey);
		}

		public void saveNotifSetting(){
			Persistence.SaveToString<bool>(notification,notifKey);
		}
	}
}
