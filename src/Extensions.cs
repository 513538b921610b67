using UnityEngine;
using UnityEngine.UI;

public static class Extensions
{
	public static void SetAlpha(this Graphic graphic, float alpha)
	{
		graphic.color = graphic.color.CloneWithAlpha (alpha);
	}

	public static void SetPosition(this RectTransform rectTransform, float x, float y)
	{
		Vector3 position = rectTransform.localPosition;
		position.x = x;
		position.y = y;
		rectTransform.localPosition = position;
	}

	public static Color CloneWithAlpha(this Color color, float alpha)
	{
		return new Color (color.r, color.g, color.b, alpha);
	}

	public static float ToRadian(this float degrees)
	{
		return degrees * Mathf.PI / 180f;
	}
}
