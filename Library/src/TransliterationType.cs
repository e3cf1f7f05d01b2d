/*
 * Lists two transliteration choices: Gost as zero, then ISO as one.
 */
namespace Library
{
	public enum TransliterationType
	{
		Gost = 0,
		ISO,
	}
}
