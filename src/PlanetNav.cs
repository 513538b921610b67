using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class PlanetNav : MonoBehaviour
{
	public PlanetNavItem[] planets;
	public Transform container;
	public RawImage background;
	public Renderer[] ambientRenderers;
	public float spacing = 20f;
	public float moveOutHeight = 10f;
	public float duration = 0.5f;

	private GameObject[] instances;
	private int selectedLevel;
	private Vector3 homePosition;

	void Awake()
	{
		homePosition = transform.localPosition;
		instances = new GameObject[planets == null ? 0 : planets.Length];
		for (int i = 0; i < instances.Length; i++) {
			if (planets [i] == null || planets [i].prefab == null || container == null) {
				continue;
			}
			instances [i] = Instantiate (planets [i].prefab);
			instances [i].name = planets [i].prefab.name;
			instances [i].transform.SetParent (container);
			instances [i].transform.localPosition = Vector3.zero;
			instances [i].SetActive (false);
		}
	}

	bool IsValidLevel(int level)
	{
		return planets != null && level >= 0 && level < planets.Length && planets [level] != null;
	}

	public void selectPlanetByLevel(int navIndex, int navDir, int level, Action callback)
	{
		if (IsValidLevel (level)) {
			selectedLevel = level;
		}
		for (int i = 0; i < instances.Length; i++) {
			if (instances [i] != null) {
				instances [i].SetActive (i == selectedLevel);
			}
		}
		transform.localPosition = homePosition;
		if (container != null) {
			container.DOKill ();
			container.localPosition = new Vector3 (-navDir * spacing, 0, 0);
		}
		MoveContainer (Vector3.zero, Ease.OutExpo, callback);
	}

	public void UpdateAmbient()
	{
		if (!IsValidLevel (selectedLevel)) {
			return;
		}
		PlanetNavItem planet = planets [selectedLevel];
		if (background != null && planet.background != null) {
			background.texture = planet.background;
		}
		if (ambientRenderers != null && planet.materials != null) {
			for (int i = 0; i < ambientRenderers.Length && i < planet.materials.Length; i++) {
				if (ambientRenderers [i] != null && planet.materials [i] != null) {
					ambientRenderers [i].sharedMaterial = planet.materials [i];
				}
			}
		}
	}

	public PlanetNavItemMode GetPlanetMode(int level)
	{
		return IsValidLevel (level) ? planets [level].mode : PlanetNavItemMode.Locked;
	}

	public bool IsPlanetAvailable(int level)
	{
		return IsValidLevel (level) && planets [level].available;
	}

	public void MoveOut(Action callback)
	{
		MoveContainer (new Vector3 (0, moveOutHeight, 0), Ease.InBack, callback);
	}

	public void CenterView(Action callback)
	{
		MoveContainer (Vector3.zero, Ease.OutBack, callback);
	}

	void MoveContainer(Vector3 target, Ease ease, Action callback)
	{
		if (container == null) {
			if (callback != null) {
				callback ();
			}
			return;
		}
		container.DOKill ();
		container.DOLocalMove (target, duration).SetEase (ease).OnComplete (() => {
			if (callback != null) {
				callback ();
			}
		});
	}
}
