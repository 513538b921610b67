/*
 * Serializable entry for one planet choice: name, prefab, availability flag, background texture,
 * materials and mode.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DradaFen;
using DG.Tweening;

[Serializable]
public class PlanetNavItem
{
	public string planetName = string.Empty;
	public GameObject prefab;
	public bool available = true;
    public Texture background;
    public Material[] materials;
    public PlanetNavItemMode mode;
}
