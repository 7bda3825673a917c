/*
 * Derives and checks Argon2id password hashes with cost settings fixed at construction. CreateSalt
 * supplies 24 random bytes, and HashPassword runs Argon2id over the UTF-8 password with that salt.
 * VerifyHash recomputes the hash and compares, so it matches only when the same salt and settings
 * are used.
 */
using Konscious.Security.Cryptography;
using System.Linq;
using System.Security.Cryptography;

namespace MelbeNor.Helpers
{
    public class Crypto
    {
        private int DegreeOfParallelism, Iterations, MemorySize, BytesToGet;

        public Crypto(int _DegreeOfParallelism, int _Iterations, int _MemorySize, int _BytesToGet)
        {
            this.DegreeOfParallelism = _DegreeOfParallelism;
            this.Iterations = _Iterations;
            this.MemorySize = _MemorySize;
            this.BytesToGet = _BytesToGet;
        }

        public byte[] CreateSalt()
        {
            byte[] buffer = new byte[24];
            new RNGCryptoServiceProvider().GetBytes(buffer);
            return buffer;
        }

        public byte[] HashPassword(string password, byte[] salt)
        {
            var argon2id = new Argon2id(System.Text.Encoding.UTF8.GetBytes(password));
            argon2id.Salt = salt;
            argon2id.DegreeOfParallelism = this.DegreeOfParallelism;
            argon2id.Iterations = this.Iterations;
            argon2id.MemorySize = this.MemorySize;

            return argon2id.GetBytes(BytesToGet);
        }

        public bool VerifyHash(string password, byte[] salt, byte[] hash)
        {
            byte[] newHash = HashPassword(password, salt);
            // True only when the stored hash and the new one have equal length and identical
            // bytes.
            return hash.SequenceEqual(newHash);
        }

    }
}
