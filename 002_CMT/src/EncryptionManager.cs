/*
 * Encrypts text such as save-data JSON with AES-256 in CBC mode and stores it in a small
 * length-prefixed binary file, then reads and decrypts it back. savaData runs EncryptAesBase64,
 * which gets a fresh random IV and the ciphertext from EncryptAes, and writes the IV and the
 * Base64 text. getData reads both blocks and runs the reverse chain through DecryptAesBase64 and
 * DecryptAes. The key is one fixed static string used in both directions, while the IV travels
 * inside each file. A missing or unreadable file is rewritten as an encrypted empty string and
 * read as empty.
 */
using UnityEngine;
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Text;
using System.Security.Cryptography;

/// <summary>
/// セーブデータ暗号化管理
/// </summary>
public class EncryptionManager : MonoBehaviour
{
	private static EncryptionManager _instance;

	// 暗号化キー
	static readonly string EncryptKey = "YOUR_32_BYTE_SAVE_ENCRYPTION_KEY";
	// IVの文字数
	static readonly int EncryptPasswordCount = 16;
	// IVに使用する文字列
	static readonly string PasswordChars = "N6gLjj0TJ56SQYIcqo1o7mlLI3qUWt7v9SUoD34QyE94Y2T3lkg365C7ermt0U8Q";
	// IVに使用する文字列長
	static readonly int PasswordCharsLength = PasswordChars.Length;

	// インスタンス
	public static EncryptionManager GetInstance(){
		// Creates a GameObject carrying this component on the first call, and later calls reuse
		// it. If that object is destroyed, Unity's null comparison makes the next call build a new
		// one.
		if(_instance ==null){
			var go = new GameObject("EncryptionManager");
			_instance = go.AddComponent<EncryptionManager>();
		}
		return _instance;
	}

	// バイナリ書き込み
	// goJsonGenerator.outputJsonStr
	public void savaData(string json, string savePath){
		string encryptIV;
		string encryptBase64;
		// 暗号化
		EncryptAesBase64(json, out encryptIV, out encryptBase64);
		// 暗号化したByte配列を、文字列の形で配列に格納（バイナリ書き込みするために）
		byte[] encryptIV_Byte = Encoding.UTF8.GetBytes(encryptIV);
		byte[] encryptBase64Byte = Encoding.UTF8.GetBytes(encryptBase64);

		// FileMode.Create truncates any existing file. The layout is a 4-byte length, the IV
		// bytes, another 4-byte length, then the UTF-8 Base64 bytes; for example, a 16-char IV and
		// 24-char Base64 give 4+16+4+24 = 48 bytes.
		using (FileStream fileStream = new FileStream(savePath,FileMode.Create,FileAccess.Write)){
			using (BinaryWriter bw = new BinaryWriter(fileStream)){
				// 書き込んだデータがどの部分のものなのかを示すためにデータの長さを書き込んでいる
				bw.Write(encryptIV_Byte.Length);
				bw.Write(encryptIV_Byte);
				bw.Write(encryptBase64Byte.Length);
				bw.Write(encryptBase64Byte);
			}
		}
	}

	// バイナリ読み込み
	public string getData(string getPath){
		byte[] encryptIV_Byte = null;
		byte[] encryptBase64Byte = null;
		string decryptText = string.Empty;

		try
		{
			// 初回はセーブファイルが作成されていないので作る
			if (!File.Exists(getPath))
			{
				// On the first run the file is created holding an encrypted empty string, and
				// empty text is returned.
				savaData(string.Empty,getPath);
				return decryptText;
			}

			using (FileStream fs = new FileStream(getPath,FileMode.Open,FileAccess.Read)){
				using (BinaryReader br = new BinaryReader(fs)){
					// 書き込んだデータがどのデータなのかがわからないので、データの型だけを
					// 抜き出して使ってない
					int blockLength = br.ReadInt32();
					// Each block is read by its stored length. A length running past the end gives
					// a shorter array rather than throwing, but a cut-off length field throws
					// EndOfStreamException.
					encryptIV_Byte = br.ReadBytes(blockLength);
					blockLength = br.ReadInt32();
					encryptBase64Byte = br.ReadBytes(blockLength);
				}
			}
			string encryptIV = Encoding.UTF8.GetString(encryptIV_Byte);
			string encryptBase64 = Encoding.UTF8.GetString(encryptBase64Byte);

			// 複合
			DecryptAesBase64(encryptBase64,encryptIV, out decryptText);
		}
		catch(EndOfStreamException)
		{
			// セーブファイルが壊れていた時の処理
			savaData(string.Empty, getPath);
		}
		catch(IsolatedStorageException)
		{
			// Every handled failure overwrites the file with a fresh encrypted empty string.
			// decryptText stays empty because DecryptAesBase64 assigns it only at its last step.
			savaData(string.Empty, getPath);
		}
		catch(FormatException)
		{
			savaData(string.Empty, getPath);
		}
		catch(CryptographicException)
		{
			savaData(string.Empty, getPath);
		}
		catch(ArgumentException)
		{
			savaData(string.Empty, getPath);
		}
		return decryptText;
	}

	/**
	 * Aes暗号化 → Base64
	 * 
	 * json 暗号化対象テキスト
	 * iv 暗号化で使用したパスワード格納先
	 * base64 暗号化したテキスト格納先
	 */ 
	public void EncryptAesBase64(string json, out string iv, out string base64){
		byte[] src = System.Text.Encoding.UTF8.GetBytes(json);
		byte[] dst;
		// アルゴリズム切り替えるなら、Aesの部分だけ変更する ～ (ex) EncryptAes → EncryptDes
		EncryptAes(src, out iv, out dst);
		base64 = Convert.ToBase64String(dst);
	}
	/**
	 * Base64 → Aes復号
	 * 
	 * base64 
	 * iv 
	 * json
	 */ 
	public void DecryptAesBase64(string base64, string iv, out string json){
		byte[] src = Convert.FromBase64String(base64);
		byte[] dst;
		// アルゴリズム切り替えるなら、Aesの部分だけ変更する ～ (ex) DecryptDes → DecryptDes
		DecryptAes(src, iv, out dst);
		// The output buffer is as long as the ciphertext, so bytes past the unpadded plaintext
		// stay zero. For example, 5 bytes of text give a 16-byte block, leaving 11 zero bytes that
		// Trim removes.
		json = Encoding.UTF8.GetString(dst).Trim('\0');
	}
	/**
	 * Aes暗号化
	 * 
	 * src バイナリ
	 * iv 初期化ベクトル値
	 * dst バイナリ
	 */ 
	public void EncryptAes(byte[] src, out string iv, out byte[] dst){
		
		// パスワード作成
		iv = CreatePassword(EncryptPasswordCount);

		// Each call uses a new IV, so the same text encrypts differently on each save. The IV
		// string must encode to 16 bytes for the 128-bit block, and EncryptKey to 32 bytes for the
		// 256-bit key.
		dst = null;
		// RMをnewしている部分を、該当アルゴリズムのものに変える ～ (ex)new RMのところを、new DESCryptoServiceProvider()などに変えればおｋ
		using (RijndaelManaged crypt = new RijndaelManaged()){
			// 暗号化/プライマリパディング
			crypt.Padding = PaddingMode.PKCS7;
			// 暗号化/動作モード
			crypt.Mode = CipherMode.CBC;
			// キーサイズ
			crypt.KeySize = 256;
			// ブロックサイズ
			crypt.BlockSize = 128;
			// 暗号化キー
			byte[] key = Encoding.UTF8.GetBytes(EncryptKey);
			// 初期化ベクトル値
			byte[] vec = Encoding.UTF8.GetBytes(iv);

			using (ICryptoTransform encryptor = crypt.CreateEncryptor(key, vec)){
				using(MemoryStream memoryStream = new MemoryStream()){
					using (CryptoStream cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write)){
						cryptoStream.Write(src, 0, src.Length);
						// FlushFinalBlock writes the last PKCS7-padded block before the buffer is
						// copied; empty input still yields one full 16-byte block.
						cryptoStream.FlushFinalBlock();
						dst = memoryStream.ToArray();
					}
				}
			}
		}
	}

	/**
	 * Aes復号
	 * 
	 * src バイナリ
	 * iv 暗号化時に使用したIV値
	 * dst バイナリ
	 */
	public void DecryptAes(byte[] src, string iv, out byte[] dst) {

		dst = new byte[src.Length];
        // RMをnewしている部分を、該当アルゴリズムのものに変える ～ (ex)new RMのところを、new DESCryptoServiceProvider()などに変えればおｋ
        using (RijndaelManaged crypt = new RijndaelManaged()){
			// 暗号化/プライマリパディング
			crypt.Padding = PaddingMode.PKCS7;
			// 暗号化/動作モード
			crypt.Mode = CipherMode.CBC;
			// キーサイズ
			crypt.KeySize = 256;
			// ブロックサイズ
			crypt.BlockSize = 128;
			// 暗号化キー
			byte[] key = Encoding.UTF8.GetBytes(EncryptKey);
			// 初期化ベクトル値
			byte[] vec = Encoding.UTF8.GetBytes(iv);

			using (ICryptoTransform decryptor = crypt.CreateDecryptor(key, vec)){
				using (MemoryStream memoryStream = new MemoryStream(src)){
					using (CryptoStream cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read)){
						cryptoStream.Read(dst, 0, dst.Length);
					}
				}
			}
		}
	}

	/**
	 * パスワード生成
	 * 
	 * count パスワードの文字数
	 */ 
	public string CreatePassword(int count){
		StringBuilder stringBuilder = new StringBuilder(count);
		byte[] randomBytes = new byte[count > 0 ? count : 0];
		using (RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider()){
			rng.GetBytes(randomBytes);
		}
		for (int i = count - 1; i >= 0; i--) {
			// Each character is picked by a random byte modulo the pool length. The loop runs from
			// the last byte down, and a count of zero or less yields an empty string.
			char ch = PasswordChars[randomBytes[i] % PasswordCharsLength];
			stringBuilder.Append(ch);
		}
		return stringBuilder.ToString();
	}


}
