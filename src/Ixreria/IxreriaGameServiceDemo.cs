/*
 * Demo component whose public handlers, each meant for a UI button, try out the Play Games and
 * Parse stream APIs and log the results with Unity's Debug. Each stream handler first subscribes
 * to the matching InitializeStream and uses SelectMany to chain the requested action, keeping only
 * the action's value. OnGetAuthDataClicked stores the returned player model in playerModel. The
 * sign-up, sign-in and link handlers then pass that model to Parse, so auth data should be fetched
 * before they run. The remaining handlers read ParseAgent state directly and log it.
 */
using UnityEngine;
using System;
using System.Linq;
using UniRx;
using Belvovia;
namespace Ixreria {
    public class IxreriaGameServiceDemo : MonoBehaviour
    {
        /// <summary>
        /// Set by OnGetAuthDataClicked. The Parse handlers read it when their init stream emits,
        /// not at the moment of the click.
        /// </summary>
        public GameServicePlayerModel playerModel;

        public void OnInitClicked() {
            // The only handler that also passes an onCompleted callback, so it alone logs
            // completion.
            PlayGameServiceStream.InitializeStream()
            .Subscribe(
                  obj => {
                      Debug.Log("Success : " + obj);
                  },
                  obj => {
                      Debug.LogError("Error : " + obj.Message);
                  },
                  () => {
                      Debug.Log("Completed");
                  }
              );
        }
        public void OnLoginClicked() {
            // SelectMany starts LoginStream(false) for each value InitializeStream emits. The
            // result selector drops the init value and keeps the login value, which is logged as
            // the account id.
            var stream = PlayGameServiceStream.InitializeStream()
            .SelectMany(
                init => PlayGameServiceStream.LoginStream(false),
                (init, login) => login
            );

            // The stream does no work until this Subscribe call, and each click builds and
            // subscribes a fresh chain.
            stream.Subscribe(
                   obj =>
                   {
                       Debug.Log("Login Success, account id : " + obj);
                   },
                   obj =>
                   {
                       // An error from either the init stream or the login stream reaches this
                       // callback, which ends the sequence.
                       Debug.LogError("Login Error : " + obj.Message);
                   }
               );

        }
        public void OnLogoutClicked() {
            // Same chaining pattern as login, with LogoutStream as the inner action.
            var stream = PlayGameServiceStream.InitializeStream()
            .SelectMany(
                init => PlayGameServiceStream.LogoutStream(),
                (init, login) => login
            );
            stream.Subscribe(
                   obj =>
                   {
                       Debug.Log("Logout success");
                   },
                   obj =>
                   {
                       Debug.LogError("Logout Error : " + obj.Message);
                   }
               );
        }

        public void OnGetAuthDataClicked() {
            // The inner stream's player model becomes the value passed to onNext.
            var stream = PlayGameServiceStream.InitializeStream()
           .SelectMany(
               init => PlayGameServiceStream.GetAuthDataStream(),
               (init, login) => login
           );
            stream.Subscribe(
                   obj =>
                   {
                       // Stores the auth data for the Parse sign-up, sign-in and link handlers
                       // that follow.
                       playerModel = obj;
                       Debug.Log("Success : " + obj);
                   },
                   obj =>
                   {
                       Debug.LogError("Error : " + obj.Message);
                   }
               );
        }
        public void OnShowAchievementClicked() {
            // Achievement display follows the same init-then-action chain as the other Play Games
            // calls.
            var stream = PlayGameServiceStream.InitializeStream()
           .SelectMany(
               init => PlayGameServiceStream.ShowAchievementStream(),
               (init, ach) => ach
           );
            stream.Subscribe(
                   obj =>
                   {
                       Debug.Log("Success : " + obj);
                   },
                   obj =>
                   {
                       Debug.LogError("Error : " + obj.Message);
                   }
               );
        }


        public void OnSignUpClicked() {
            // The Parse flows mirror the Play Games ones but initialise through
            // ParseStream.InitializeStream instead.
            var stream = ParseStream.InitializeStream()
            .SelectMany(
                init => ParseStream.SignUpStream(playerModel),
                (init, signup) => signup
            );
            stream.Subscribe(
                   obj =>
                   {
                       Debug.Log("Success : " + obj);
                   },
                   obj =>
                   {
                       Debug.LogError("Error : " + obj.Message);
                   }
               );
        }
        public void OnSignInClicked() {
            // Signs in with whatever playerModel holds when initialisation emits; it can differ
            // from sign-up only if auth data was fetched again in between.
            var stream = ParseStream.InitializeStream()
            .SelectMany(
                init => ParseStream.SignInStream(playerModel),
                (init, signup) => signup
            );
            stream.Subscribe(
                   obj => {
                       Debug.Log("Success : " + obj);
                   },
                   obj => {
                       Debug.LogError("Error : " + obj.Message);
                   }
               );
        }
        public void OnParseLogoutClicked() {
            var stream = ParseStream.InitializeStream()
            .SelectMany(
                init => ParseStream.LogoutStream(),
                (init, logout) => logout
            );
            stream.Subscribe(
                   obj => {
                       Debug.Log("Success : " + obj);
                   },
                   obj => {
                       Debug.LogError("Error : " + obj.Message);
                   }
               );
        }
        public void OnLinkClicked() {
            // Links the current Parse user with the stored player model, read in the same way as
            // in sign-up and sign-in.
            var stream = ParseStream.InitializeStream()
            .SelectMany(
                init => ParseStream.LinkStream(playerModel),
                (init, link) => link
            );
            stream.Subscribe(
                   obj => {
                       Debug.Log("Success : " + obj);
                   },
                   obj => {
                       Debug.LogError("Error : " + obj.Message);
                   }
               );
        }

        public void OnUnlinkClicked() {
            // Unlink takes no model, so this handler does not depend on playerModel.
            var stream = ParseStream.InitializeStream()
            .SelectMany(
                init => ParseStream.Unlink(),
                (init, unlink) => unlink
            );
            stream.Subscribe(
                   obj => {
                       Debug.Log("Success : " + obj);
                   },
                   obj => {
                       Debug.LogError("Error : " + obj.Message);
                   }
               );
        }
        public void OnSyncConfigClicked() {
            // Config sync needs only initialisation, not the stored model.
            var stream = ParseStream.InitializeStream()
            .SelectMany(
                init => ParseStream.SyncConfigFileStream(),
                (init, link) => link
            );
            stream.Subscribe(
                   obj => {
                       Debug.Log("Success : " + obj);
                   },
                   obj => {
                       Debug.LogError("Error : " + obj.Message);
                   }
               );
        }

        public void IsCurrentUserAvailableClicked() {
            // The following checks read ParseAgent properties synchronously, with no stream or
            // initialisation step.
            Debug.Log("is Current User Available : " + ParseAgent.Instance.IsCurrentUserAvailable);
        }
        public void IsUserLinkedGSClicked() {
            bool find = false;
            // Checks only the Google Play Games link type.
            find = ParseAgent.Instance.isUserLinked(ParseAccountType.GOOGLE_PLAY_GAMES);
            Debug.Log("isUserLinkGS : " + find);
        }
        public void IsUserDataAuthenticatedClicked() {
            Debug.Log("is user data authenticated : " + ParseAgent.Instance.IsUserDataAuthenticated);
        }
        public void IsUserDataAvailable() {
            Debug.Log("is user data available : " + ParseAgent.Instance.IsUserDataAvailable);
        }

        public void OnLinkedIDClicked() {
            var type = ParseAccountType.ANONYMOUS;
            // The ANONYMOUS value is overwritten before use, so the logged ID is always the Google
            // Play Games one.
            type = ParseAccountType.GOOGLE_PLAY_GAMES;
            // CurrentUser is dereferenced directly, so a Parse user must already be signed in
            // before this handler runs.
            Debug.LogFormat("Linked GS ID : {0}, Object ID : {1} ", ParseAgent.Instance.getLinkedID(type), Parse.ParseUser.CurrentUser.ObjectId);
        }
        public void OnDownloadClicked() {
        }
        public void OnUploadClicked() {

        }
    }
}
