/*
 * Asset holding every message id with its per-language texts.
 */
using UnityEngine;

namespace DradaFen {
	[System.Serializable]
	public class LabelManagerData : ScriptableObject {
		public ActionMessage[] messages;
	}
}
