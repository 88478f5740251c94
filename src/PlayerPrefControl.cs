/*
 * Stores and reads player data in Unity PlayerPrefs, keyed by PLAYERDATA values. The instance
 * methods pass the key name, and any non-empty value, through the AES object's Encode. They read
 * values back with Decode, and the typed getters parse that string result. The static methods use
 * the plain enum name as the key and store values as given, with bools kept as the ints 1 and 0.
 * Each getter and setter catches any exception and falls back to its default, and SaveData or
 * StaticSaveData call PlayerPrefs.Save to write pending changes to storage.
 */
using UnityEngine;

public class PlayerPrefControl
{
		private AES aes = new AES();

		//プレイヤーデータ書き込み
		public void SetCipherData(PLAYERDATA type, string data)
		{
				// NONE is never written; the call does nothing.
				if (type == PLAYERDATA.NONE) {
						return;
				}

				if (data == null) {
						data = string.Empty;
				}

				try {
						// An empty value is stored as an empty string without being encoded.
						if (data != string.Empty) {
								data = aes.Encode (data);
						}

						// The key is the encoded enum name, so a read only finds the value when
						// Encode returns the same text for the same name each time.
						string typename = aes.Encode (type.ToString ());
						PlayerPrefs.SetString (typename, data);

				} catch {
				}
		}

		//プレイヤーデータ取得
		public string GetCipherData(PLAYERDATA type, string defaultValue = "")
		{
				if (type == PLAYERDATA.NONE) {
						return defaultValue;
				}
				string data = null;
				try {
						string typename = aes.Encode (type.ToString ());
						data = PlayerPrefs.GetString (typename);
						data = aes.Decode (data);
						// Strips backslash, tab, carriage return, newline, backspace and NUL
						// characters from both ends of the decoded text.
						data = data.Trim (new char[] {'\\', '\t', '\r', '\n', '\b', '\0'});

				} catch {
						data = null;
				}

				// A key never stored, an empty value or any failure in reading or decrypting
				// yields defaultValue.
				if (string.IsNullOrEmpty (data)) {
						data = defaultValue;
				}

				return data;
		}

		//プレイヤーデータからint唯一のメソッドにしているので使うなら拡張して
		public int GetCipherDataToInt(PLAYERDATA type, int defaultValue = 0)
		{
				// The default goes in as text, so a missing key parses back to it: defaultValue 5
				// gives "5" and then 5.
				int value = defaultValue;
				try {
						// An unparsable string makes int.Parse throw, and the catch
						// leaves defaultValue in place.
						value = int.Parse (GetCipherData (type, defaultValue.ToString ()));

				} catch {
				}
				return value;
		}

		//プレイヤーデータからfloat唯一のメソッドにしているので使うなら拡張して
		public float GetCipherDataToFloat(PLAYERDATA type, float defaultValue = 0)
		{
				float value = defaultValue;
				try {
						value = float.Parse (GetCipherData (type, defaultValue.ToString ()));

				} catch {
				}
				return value;
		}

		//プレイヤーデータからlong唯一のメソッドにしているので使うなら拡張して
		public long GetCipherDataToLong(PLAYERDATA type, long defaultValue = 0)
		{
				long value = defaultValue;
				try {
						value = long.Parse (GetCipherData (type, defaultValue.ToString ()));

				} catch {
				}
				return value;
		}

		//プレイヤーデータからbool唯一のメソッドにしているので使うなら拡張して
		public bool GetCipherDataToBool(PLAYERDATA type, bool defaultValue = false)
		{
				bool value = defaultValue;
				try {
						// Only the stored text "1" gives true; any other text gives false.
						value = GetCipherData (type, defaultValue.ToString ()) == "1";

				} catch {
				}
				return value;
		}

		//インスタンスで使う場合は、ゲーム終了時かセーブタイミングでセーブいれる
		public void SaveData()
		{
				PlayerPrefs.Save ();

		}


		/*---  以下は、インスタンスを作らないで使えるメソッド達---*/

		//bool
		public static void SetBool(PLAYERDATA type, bool data)
		{
				if (type == PLAYERDATA.NONE) {
						return;
				}

				try {

						// Bools are kept as ints, 1 for true and 0 for false, under the plain enum
						// name.
						int booltoint = data == true ? 1 : 0;
						PlayerPrefs.SetInt (type.ToString (), booltoint);


				} catch {
				}
		}
		public static bool GetBool(PLAYERDATA type, bool defaultValue = true)
		{
				if (type == PLAYERDATA.NONE) {
						return defaultValue;
				}

				bool value = defaultValue;
				try {
						int deftoint = defaultValue == true ? 1 : 0;
						// Any stored int other than 1 reads as false; a missing key reads as the
						// default.
						value = PlayerPrefs.GetInt (type.ToString (), deftoint) == 1;

				} catch {
				}
				return value;
		}




		public static void SetStaticCipherData(PLAYERDATA type, string data)
		{
				if (type == PLAYERDATA.NONE) {
						return;
				}

				if (data == null) {
						data = string.Empty;
				}

				try {
						// Stored under the plain enum name with the value as given;
						// GetCipherDataNoAES reads it back.
						PlayerPrefs.SetString (type.ToString (), data);
				} catch {
				}
		}

		public static string GetCipherDataNoAES(PLAYERDATA type, string defaultValue = "")
		{
				if (type == PLAYERDATA.NONE) {
						return defaultValue;
				}
				string data = null;
				try {

						string typename = type.ToString ();
						data = PlayerPrefs.GetString (typename);


				} catch {
				}

				// GetString returns an empty string for a missing key, so a missing key falls back
				// to defaultValue in the same way as an empty stored value.
				if (string.IsNullOrEmpty (data)) {
						data = defaultValue;
				}

				return data;
		}


		public static void StaticSaveData()
		{
				PlayerPrefs.Save ();
		}


}
