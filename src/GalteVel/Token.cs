// One step of a value path: a field name or a list index.
using System;
using UnityEngine;

namespace GalteVel
{
	[Serializable]
	public class Token
	{
		[SerializeField]
		private string tokenString;

		public Token(string inTokenString)
		{
			tokenString = inTokenString;
		}

		public string TokenString
		{
			get
			{
				return tokenString;
			}
		}

		/// <summary>
		/// IsIndex uses int.TryParse, while Index uses int.Parse, which throws for a non-number, so
		/// check IsIndex first. For example "3" and "-1" are indexes, while "name" and "3a" are
		/// not.
		/// </summary>
		public bool IsIndex
		{
			get
			{
				int index;
				return int.TryParse(tokenString, out index);
			}
		}

		public int Index
		{
			get
			{
				return int.Parse(tokenString);
			}
		}

		public static explicit operator Token(string tokenString)
		{
			return new Token(tokenString);
		}

		/// <summary>
		/// Compares the token's text ordinally with the string, and a null token equals only a null
		/// string.
		/// </summary>
		public static bool operator ==(Token token, string tokenString)
		{
			return ReferenceEquals(token, null) ? tokenString == null : token.tokenString == tokenString;
		}

		public static bool operator !=(Token token, string tokenString)
		{
			return !(token == tokenString);
		}
	}
}
