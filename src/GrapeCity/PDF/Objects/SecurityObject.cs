/*
 * Implements the standard password security handler at revision 2 with a 5-byte key. Each setter
 * stores a password or permission and calls CreateKey, which recomputes the key and the O, U and P
 * entries from the current state. EncryptData derives a per-object key from that key and the
 * object number, then RC4-encrypts the data in place. With no password and all permissions
 * granted, nothing is computed and Commit empties the dictionary.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.Collections;
using System.ComponentModel;

namespace GrapeCity.PDF.Objects
{
    /// <summary>セキュリティオブジェクト</summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class SecurityObject : PDFObject
    {
        private string m_OwnerPassword = "";
        private string m_UserPassword = "";
        private bool m_PermissionPrint = true;
        private bool m_PermissionContentEdit = true;
        private bool m_PermissionContentCopy = true;
        private bool m_PermissionAnnotationsEdit = true;
        private byte[] m_Field;
        private byte[] m_EncryptionKey;
        private HashAlgorithm m_md5;

        internal SecurityObject()
        {
            Dictionary = new DictionaryObject();
            Dictionary["Filter"] = "/Standard";
            // V 1 with R 2 selects RC4 with a 5-byte key, which matches the new byte[5] in
            // CreateKey.
            Dictionary["V"] = 1;
            Dictionary["R"] = 2;
            m_md5 = new MD5CryptoServiceProvider();
            m_Field = new byte[16];
            // Sixteen random bytes per object, exposed through Field and mixed into the key
            // digest, so the key depends on them as well as on the passwords.
            new RNGCryptoServiceProvider().GetBytes(m_Field);
        }
        public override string ToString()
        {
            return base.ToString() + "(Security)";
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void Commit()
        {
            if (!IsSecure)
            {
                Dictionary.Clear();
            }
        }

        #region property
        public string OwnerPassword
        {
            get { return m_OwnerPassword; }
            // Every setter recomputes the key, so values can be set in any order and the entries
            // always reflect the last change.
            set { m_OwnerPassword = value; CreateKey(); }
        }

        public string UserPassword
        {
            get { return m_UserPassword; }
            set { m_UserPassword = value; CreateKey(); }
        }

        public bool PermissionPrint
        {
            get { return m_PermissionPrint; }
            set { m_PermissionPrint = value; CreateKey(); }
        }

        // 文章編集
        public bool PermissionContentEdit
        {
            get { return m_PermissionContentEdit; }
            set { m_PermissionContentEdit = value; CreateKey(); }
        }

        // 文章コピー
        public bool PermissionContentCopy
        {
            get { return m_PermissionContentCopy; }
            set { m_PermissionContentCopy = value; CreateKey(); }
        }

        public bool PermissionAnnotationsEdit
        {
            get { return m_PermissionAnnotationsEdit; }
            set { m_PermissionAnnotationsEdit = value; CreateKey(); }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool IsSecure
        {
            get
            {
                // Any non-empty password or any withheld permission makes this true; the defaults
                // of empty passwords and all permissions give false.
                return (m_OwnerPassword != "" || m_UserPassword != ""
                    || !m_PermissionPrint || !m_PermissionContentEdit || !m_PermissionContentCopy
                    || !m_PermissionAnnotationsEdit);
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public byte[] Field
        {
            get { return m_Field; }
        }
        #endregion

        #region method
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void EncryptData(int number, byte[] data)
        {
            // Needs m_EncryptionKey, which only CreateKey sets, and only while IsSecure holds.
            int hashLen = m_EncryptionKey.Length;

            byte[] hash = new byte[hashLen + 5];
            Array.Copy(m_EncryptionKey, hash, hashLen);
            // Appends the object number's low three bytes, least significant first, then two zero
            // bytes; number 0x012345 adds 45 23 01 00 00. With the 5-byte key the buffer is 10
            // bytes, under the 16-byte cap, so the first 10 bytes of its MD5 key the RC4 pass.
            hash[hashLen++] = (byte)(number);
            hash[hashLen++] = (byte)(number >> 8);
            hash[hashLen++] = (byte)(number >> 16);
            hash[hashLen++] = (byte)(0);
            hash[hashLen++] = (byte)(0);

            if (hashLen > 16)
                hashLen = 16;
            EncryptWithHash(data, hash, hashLen);
        }

        private void CreateKey()
        {
            if (!IsSecure)
                return;

            // -4 has every bit set except the two lowest, and each withheld permission subtracts
            // its bit: 4 for print, 8 for edit, 16 for copy and 32 for annotations. Denying print
            // and copy gives -4 - 4 - 16 = -24.
            int permissions = -4;

            if (!m_PermissionPrint)
            {
                permissions -= 4;
            }
            if (!m_PermissionContentEdit)
            {
                permissions -= 8;
            }
            if (!m_PermissionContentCopy)
            {
                permissions -= 16;
            }
            if (!m_PermissionAnnotationsEdit)
            {
                permissions -= 32;
            }

            // userpassword, ownerpassword
            ArrayList digest = new ArrayList();
            m_EncryptionKey = new byte[5];

            byte[] userPassword = GetPassword(m_UserPassword);
            // The padded user password is copied into the digest before the next step encrypts the
            // array in place.
            digest.AddRange(userPassword);

            byte[] ownerPassword =
                (m_OwnerPassword != null && m_OwnerPassword != "" ?
                    GetPassword(m_OwnerPassword) :
                    GetPassword(m_UserPassword));
            // O value: the first 5 bytes of the MD5 of the padded owner password key RC4 over the
            // padded user password, so userPassword now holds O.
            EncryptWithHash(userPassword, ownerPassword, m_EncryptionKey.Length);

            // next details
            digest.AddRange(userPassword);
            digest.Add((byte)(permissions));
            digest.Add((byte)(permissions >> 8));
            digest.Add((byte)(permissions >> 16));
            digest.Add((byte)(permissions >> 24));

            // field
            digest.AddRange(Field);

            // copy hash
            byte[] hash = m_md5.ComputeHash((byte[])digest.ToArray(typeof(byte)));
            // The first 5 bytes of the MD5 become the document key.
            Array.Copy(hash, m_EncryptionKey, m_EncryptionKey.Length);

            // data spec
            byte[] data = GetPassword(null);
            // GetPassword(null) returns just the 32 padding bytes, and encrypting them with the
            // key gives the U value.
            EncryptWithKey(data, m_EncryptionKey);

            Dictionary["P"] = permissions;
            string str = "";
            // Each byte becomes two uppercase hex digits, so each 32-byte value is written as a
            // 64-digit hex string in angle brackets.
            foreach (byte b in userPassword)
            {
                str += b.ToString("X2");
            }
            Dictionary["O"] = "<" + str + ">";
            str = "";
            foreach (byte b in data)
            {
                str += b.ToString("X2");
            }
            Dictionary["U"] = "<" + str + ">";
        }

        private byte[] GetPassword(string password)
        {
            byte[] data = new byte[32];

            if (password == null)
                password = "";

            // Passwords are cut to 32 characters and then padded; abc fills 3 bytes, and the first
            // 29 padding bytes fill the rest. ASCII encoding gives one byte per character, so
            // Length is also the byte count.
            if (password.Length > 32)
                password = password.Substring(0, 32);

            if (password.Length > 0)
                Array.Copy(Encoding.ASCII.GetBytes(password), data, password.Length);
            if (password.Length < 32)
                Array.Copy(s_PaddingPassword, 0, data, password.Length, 32 - password.Length);

            return data;
        }

        private void EncryptWithHash(byte[] data, byte[] hash)
        {
            EncryptWithHash(data, hash, hash.Length);
        }

        private void EncryptWithHash(byte[] data, byte[] hash, int len)
        {
            // The hash input is replaced by its 16-byte MD5, and only the first len bytes of that
            // digest serve as the key.
            hash = m_md5.ComputeHash(hash);
            EncryptWithKey(data, hash, len);
        }

        private void EncryptWithKey(byte[] data, byte[] key)
        {
            RC4Encrypt(data, key, key.Length);
        }

        private void EncryptWithKey(byte[] data, byte[] key, int len)
        {
            RC4Encrypt(data, key, len);
        }

        private void RC4Encrypt(byte[] data, byte[] key, int len)
        {
            byte[] sbox = new byte[256];
            byte[] roundkey = new byte[256];

            // Key scheduling: the first len key bytes repeat across 256 positions, so len 5 uses
            // key[i % 5], and the S-box starts as the identity.
            for (int i = 0; i < 256; i++)
            {
                roundkey[i] = key[i % len];
                sbox[i] = (byte)i;
            }

            int j = 0;
            for (int i = 0; i < 256; i++)
            {
                j = (j + sbox[i] + roundkey[i]) % 256;

                byte temp = sbox[i];
                sbox[i] = sbox[j];
                sbox[j] = temp;
            }

            // len is reused for the data length; it only limited the key above, and the whole data
            // array is processed.
            len = data.Length;
            int m = 0;
            int k = 0;
            for (int i = 0; i < len; i++)
            {
                m = (m + 1) % 256;
                k = (k + sbox[m]) % 256;

                byte temp = sbox[m];
                sbox[m] = sbox[k];
                sbox[k] = temp;

                byte rand = sbox[(sbox[m] + sbox[k]) % 256];
                // Each keystream byte is XORed into the data, so running the same key over the
                // result restores the input.
                data[i] = (byte)(data[i] ^ rand);
            }
        }

        /// <summary>
        /// Fixed 32-byte fill that GetPassword places after the password bytes.
        /// </summary>
        private static byte[] s_PaddingPassword = new byte[]
		{
		    0x28, 0xBF, 0x4E, 0x5E, 0x4E, 0x75, 0x8A, 0x41,
		    0x64, 0x00, 0x4E, 0x56, 0xFF, 0xFA, 0x01, 0x08,
		    0x2E, 0x2E, 0x00, 0xB6, 0xD0, 0x68, 0x3E, 0x80,
		    0x2F, 0x0C, 0xA9, 0xFE, 0x64, 0x53, 0x69, 0x7A,
        };
        #endregion
    }
}
