/*
 * Serializable holder for a player's game-service identity, with separate Game Center and GPGS
 * field groups; ToString renders all public fields as JSON through JsonUtility.
 */
using UnityEngine;

namespace Ixreria {
	[System.Serializable]
	public class GameServicePlayerModel {
		public string id;

		[Header("Game Center")]
		public string pKeyUrl;
		public string sig;
		public string salt;
		public string timeStamp;
		public string bid;
		
		[Header("GPGS")]
		public string gpAccessToken = "ixreria";

		public GameServicePlayerModel(){
			
		}

		public GameServicePlayerModel(string id){
			this.id = id;
		}

		public override string ToString ()
		{
			return JsonUtility.ToJson(this);
		}
	}
}
