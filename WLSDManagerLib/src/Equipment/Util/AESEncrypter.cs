/*
 * Encrypts and decrypts text with AES, turning UTF-8 plaintext into Base64 ciphertext and back.
 * Each call builds a fresh AesManaged from the public settings. A string can only be decrypted by
 * an instance whose IV, Key, sizes, mode and padding match those used to encrypt it. The
 * constructor fills every setting, and callers may change them between calls.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace WLSDManagerLib.Equipment.Util
{
    public class AESEncrypter
    {
        /// <summary>
        /// 初期化切りジョン
        /// </summary>
        public string IV { get; set; }

        /// <summary>
        /// 暗号化キー
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// キーのサイズ
        /// </summary>
        public int KeySize { get; set; }

        /// <summary>
        /// ブロックのサイズ
        /// </summary>
        public int BlockSize { get; set; }

        /// <summary>
        /// 暗号化モード
        /// </summary>
        public CipherMode Mode { get; set; }

        /// <summary>
        /// パディングモード
        /// </summary>
        public PaddingMode Padding { get; set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public AESEncrypter()
        {
            // Both strings become bytes through UTF-8. The IV's byte length must equal
            // BlockSize/8, which is 16 for 128. The key's byte length must be a valid AES key
            // length such as KeySize/8, which is 32 for 256. Otherwise the AesManaged setters
            // throw.
            IV = "1234567890123456";
            Key = "12345678901234567890123456789012";
            KeySize = 256;
            BlockSize = 128;
            Mode = CipherMode.CBC;
            Padding = PaddingMode.PKCS7;
        }

        /// <summary>
        /// 暗号化
        /// </summary>
        /// <param name="srcText">平文</param>
        /// <returns>暗号化された文字列</returns>
        public string Encrypt(string srcText)
        {
            #region　-AES暗号化サービスプロバイダ
            try
            {
                AesManaged aes = new AesManaged();
                aes.KeySize = KeySize;
                aes.BlockSize = BlockSize;
                aes.Mode = Mode;
                aes.IV = Encoding.UTF8.GetBytes(IV);
                // The IV and Key arrays are assigned after the sizes. Assigning Key also resets
                // KeySize to the array's length in bits.
                aes.Key = Encoding.UTF8.GetBytes(Key);
                aes.Padding = Padding;

                var srcBytes = Encoding.UTF8.GetBytes(srcText);
                // PKCS7 always adds padding, so the output grows to the next multiple of 16 bytes.
                // An empty string gives one 16-byte block, which Base64 shows as 24 characters.
                var encryptedBytes = aes.CreateEncryptor().TransformFinalBlock(srcBytes, 0, srcBytes.Length);
                return Convert.ToBase64String(encryptedBytes);
            }
            catch
            {
                throw;
            }
            #endregion
        }

        /// <summary>
        /// 復号化
        /// </summary>
        /// <param name="encryptedText">暗号化された文字列</param>
        /// <returns>暗号化される前の文字列</returns>
        public string Decrypt(string encryptedText)
        {
            #region　-AES暗号化サービスプロバイダ
            try
            {
                AesManaged aes = new AesManaged();
                aes.KeySize = KeySize;
                aes.BlockSize = BlockSize;
                aes.Mode = Mode;
                aes.IV = Encoding.UTF8.GetBytes(IV);
                aes.Key = Encoding.UTF8.GetBytes(Key);
                aes.Padding = Padding;

                var encryptedBytes = Convert.FromBase64String(encryptedText);
                var length = encryptedBytes.Length;
                var crypto = aes.CreateDecryptor();
                var resultBytes = crypto.TransformFinalBlock(encryptedBytes, 0, length);


                return Encoding.UTF8.GetString(resultBytes);
            }
            catch(Exception ex)
            {
                // Any failure becomes a plain Exception whose message carries the original
                // message. Examples are text that is not Base64, a wrong key or IV length, or
                // padding that does not verify.
                throw new Exception(string.Format("複合化に失敗しました\n({0})", ex.Message));
            }
            #endregion
        }
    }
}
