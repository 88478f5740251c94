/*
 * Byte-array transform callback; the flag passes whether to encrypt or not.
 */
namespace GooglePlayGames.BasicApi
{
	public delegate byte[] BufferEncrypter(bool encrypt, byte[] data);
}
