/*
 * Serializable pair that holds a language code and its text content.
 */
using System;

[Serializable]
public class LocalLanguageInfo
{
	public string code;

	public string content;
}
