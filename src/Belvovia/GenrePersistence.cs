/*
 * Builds the list of opened genres from persistence. Initialize writes the first three
 * Database.Genre ids under "genre/" plus the id, then keeps each genre whose key exists, in
 * database order, so those three are included. InitAwake runs it, and the callback fires once the
 * list is complete.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Events;
using System;
using Parse;

namespace Belvovia
{
	public class GenrePersistence : MonoBehaviour, InitializerAwake
	{
		public List<GenreModel> savedOpenedGenre;
		
		private string genreKey = "genre/";

		private static GenrePersistence instance;

		PlayerPersistence playerPersistence { get { return PlayerPersistence.Instance; } }
		public static List<GenreModel> SavedOpenedGenre { get { return Instance.savedOpenedGenre; } }

		public void InitAwake(Action callback)
		{
			Initialize(callback);
		}
		
		public void Initialize(Action callback = null)
		{
			savedOpenedGenre = new List<GenreModel>();

			// Database.Genre must hold at least three entries, or this indexing throws.
			for (int i = 0; i < 3; i++)
			{
				Persistence.SaveToString(Database.Genre[i].G2U_ID, genreKey + Database.Genre[i].G2U_ID);
			}

			for (int i = 0; i < Database.Genre.Count ; i++)
			{
				if(Persistence.Exists(genreKey + Database.Genre[i].G2U_ID))
				{
					savedOpenedGenre.Add(Database.Genre[i]);
				}
			}

            if (callback != null) callback();
		}

		public static GenrePersistence Instance
		{
			get
			{
				if(!instance)
				{
					instance = FindObjectOfType<GenrePersistence>();
				}

				return instance;
			}
		}
	}

}
