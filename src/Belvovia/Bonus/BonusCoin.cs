/*
 * Holds the state of a tappable bonus coin; Initialize records the coin's starting parent and
 * hides it.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;
using Belvovia.Achievements;

namespace Belvovia.Bonus
{
	public class BonusCoin : MonoBehaviour
	{

		public Rigidbody rb;
		private bool isClicked;
		private double amount;
		TopUITarget target;
		public Button Take;
		RewardCategoryTypes Type;
		private float age = 0f, maxAge = 50f;
		private ItemTypes analyItem;
		private object analyItemId;
		Vector3 tempPos;
		Transform parent;


		public void Initialize()
		{
			parent = transform.parent;
			gameObject.SetActive(false);
		}
	}
}
