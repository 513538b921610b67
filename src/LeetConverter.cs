using System.Text;

public static class LeetConverter
{
	private const string letters = "aeiostbgz";
	private const string leet = "431057892";

	public static string ToLeet(string text, int amount)
	{
		if (string.IsNullOrEmpty (text) || amount <= 0) {
			return text;
		}
		amount = amount > 100 ? 100 : amount;
		StringBuilder result = new StringBuilder (text);
		int eligible = 0;
		for (int i = 0; i < result.Length; i++) {
			int index = letters.IndexOf (char.ToLowerInvariant (result [i]));
			if (index < 0) {
				continue;
			}
			if ((eligible + 1) * amount / 100 > eligible * amount / 100) {
				result [i] = leet [index];
			}
			eligible++;
		}
		return result.ToString ();
	}
}
