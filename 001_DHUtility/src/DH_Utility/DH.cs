/*
 * Builds and checks X.509 certificates and sets up Diffie-Hellman style key agreement endpoints
 * using BouncyCastle. GenerateCertificate signs a certificate with the issuer's key,
 * ValidateSelfSignedCert checks its time window and signature, and genCert_A1 chains the two to
 * produce an encoded self-signed certificate. Client either generates fresh group parameters or
 * rebuilds them from a peer's P and G, which GetP and GetG export as decimal strings, then makes a
 * key pair and an agreement primed with its private key. Every certificate takes its serial number
 * and lifetime from the shared static fields NextCertSerial and NextAfterHours.
 */
using System;
using System.Security.Cryptography;

using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Asn1.X9;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Agreement;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Crypto.Paddings;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Tls;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Pkix;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.X509.Store;
using Org.BouncyCastle;

using DH_Utility;

using static DH_Utility.DH;

namespace DH_Utility
{
    static class DH
    {
        /// <summary>
        /// Name passed to GeneratorUtilities and AgreementUtilities, so both Client constructors
        /// get their key pair generator and agreement from it.
        /// </summary>
        internal const string Algorithm = "ECDH";
        /// <summary>
        /// Bit length handed to DHParametersGenerator for P; DefaultPrimeProbability is the
        /// certainty passed alongside it.
        /// </summary>
        internal const int KeyBitSize = 256;
        internal const int NonceBitSize = 128;
        internal const int MacBitSize = 128;
        internal const int DefaultPrimeProbability = 30;

        /// <summary>
        /// Decimal form of the values, which the two-string Client constructor parses back with
        /// BigInteger(string).
        /// </summary>
        internal static string GetG(DHParameters parameters) => parameters.G.ToString();
        internal static string GetP(DHParameters parameters) => parameters.P.ToString();

        /// <summary>
        /// Serial number given to each certificate GenerateCertificate builds.
        /// </summary>
        internal static int NextCertSerial = 1;
        /// <summary>
        /// Certificate lifetime in hours: 24 * 7 = 168, so a certificate made now expires seven
        /// days later.
        /// </summary>
        internal static int NextAfterHours = 24 * 7;

        internal static X509Certificate GenerateCertificate(X509Name issuer, X509Name subject, AsymmetricKeyParameter issuerPrivate, AsymmetricKeyParameter subjectPublic)
        {
            ISignatureFactory signatureFactory;
            // An EC issuer key is signed with ECDSA over SHA-256; any other key type is treated as
            // RSA and signed with SHA-256 RSA.
            if (issuerPrivate is ECPrivateKeyParameters)
            {
                signatureFactory = new Asn1SignatureFactory(X9ObjectIdentifiers.ECDsaWithSha256.ToString(), issuerPrivate);
            }
            else
            {
                signatureFactory = new Asn1SignatureFactory(PkcsObjectIdentifiers.Sha256WithRsaEncryption.ToString(), issuerPrivate);
            }

            X509V3CertificateGenerator certificateGenerator = new X509V3CertificateGenerator();
            certificateGenerator.SetIssuerDN(issuer);
            certificateGenerator.SetSubjectDN(subject);
            certificateGenerator.SetSerialNumber(BigInteger.ValueOf(NextCertSerial));
            // NotAfter and NotBefore each read UtcNow, giving a window that starts at creation and
            // lasts NextAfterHours.
            certificateGenerator.SetNotAfter(DateTime.UtcNow.AddHours(NextAfterHours));
            certificateGenerator.SetNotBefore(DateTime.UtcNow);
            certificateGenerator.SetPublicKey(subjectPublic);
            return certificateGenerator.Generate(signatureFactory);
        }

        /// <summary>
        /// Throws from CheckValidity if the current time is outside the certificate window;
        /// otherwise returns whether the signature over the TBS bytes verifies against pubKey,
        /// using the algorithm named in the certificate itself.
        /// </summary>
        internal static bool ValidateSelfSignedCert(X509Certificate cert, ICipherParameters pubKey)
        {
            // Make sure the time window is valid:
            cert.CheckValidity(DateTime.UtcNow);
            
            // Extract (1) raw TBS (to-be-signed) content and (2) raw signature bytes:
            byte[] tbsData = cert.GetTbsCertificate(); // ASN.1-encoded "To Be Signed" portion
            byte[] receivedSignature = cert.GetSignature();

            // Verify the signature:
            ISigner signer = SignerUtilities.GetSigner(cert.SigAlgName);
            // Passing false puts the signer in verification mode.
            signer.Init(false, pubKey);
            signer.BlockUpdate(tbsData, 0, tbsData.Length);
            bool isSignatureValid = signer.VerifySignature(receivedSignature);
            return isSignatureValid;
        }
        public static string GetDemoKeyNumber(byte[] pKey)
        {
            string sRet = "";
            try
            {
                // Any parse failure is caught and swallowed, so malformed bytes never raise an
                // exception to the caller.
                X509CertificateParser parser = new X509CertificateParser();
                X509Certificate cert = parser.ReadCertificate(pKey);
            }
            catch
            {
                sRet = "";
            }
            return sRet;
        }

        internal static byte[] genCert_A1(AsymmetricCipherKeyPair caKey, string name = null)
        {
            // Subject and issuer are the same name, and the pair's own keys both sign and certify,
            // which makes the certificate self-signed; a null name falls back to the default CN.
            X509Name subjectName = new X509Name("CN=" + (name ==null ? "MeltaDexCA" : name));
            X509Certificate caCert = GenerateCertificate(subjectName, subjectName, caKey.Private, caKey.Public);
            // An expired or not-yet-valid window would throw here before the certificate is
            // encoded.
            bool o = ValidateSelfSignedCert(caCert, caKey.Public);
            
            // Returns the DER encoding of the certificate.
            return caCert.GetEncoded();
        }
        /// <summary>
        /// One side of the key exchange; Agreement already holds this side's private key, so only
        /// the peer's public key is needed later.
        /// </summary>
        internal class Client
        {
            internal DHParameters Parameters;
            internal AsymmetricCipherKeyPair KeyPair;
            internal IBasicAgreement Agreement;
            /// <summary>
            /// Client class generates its private-public key pair and parameters.
            /// </summary>
            
            internal Client()
            {
                // Generate DH Parameters
                IAsymmetricCipherKeyPairGenerator generator = GeneratorUtilities.GetKeyPairGenerator(Algorithm);
                DHParametersGenerator dp = new DHParametersGenerator();
                // Searching for a safe prime of this size with certainty 30 runs on every
                // construction and can be slow.
                dp.Init(KeyBitSize, DefaultPrimeProbability, new SecureRandom());

                Parameters = dp.GenerateParameters();

                KeyGenerationParameters keyGenerationParams = new DHKeyGenerationParameters(new SecureRandom(),Parameters);
                generator.Init(keyGenerationParams);
                KeyPair = generator.GenerateKeyPair();
                Agreement = AgreementUtilities.GetBasicAgreement(Algorithm);
                Agreement.Init(KeyPair.Private);
            }

            /// <summary>
            /// Client class generates its private-public key pair.
            /// Client class gets parameters P and G (P is a large prime number such that P-1/2 is also a prime number.).
            /// </summary>
            internal Client(string sentFromClientP, string sentFromClientG)
            {
                // Generate DH Parameters
                IAsymmetricCipherKeyPairGenerator generator = GeneratorUtilities.GetKeyPairGenerator(Algorithm);
                // P and G must be decimal strings such as those from GetP and GetG, or BigInteger
                // throws; both sides then share the same group.
                Parameters = new DHParameters(new BigInteger(sentFromClientP), new BigInteger(sentFromClientG));
                DHKeyGenerationParameters dp = new DHKeyGenerationParameters(new SecureRandom(), Parameters);

                generator.Init(dp);
                KeyPair = generator.GenerateKeyPair();
                Agreement = AgreementUtilities.GetBasicAgreement(Algorithm);
                Agreement.Init(KeyPair.Private);
            }
        }

    }

}

namespace Resources
{
    /// <summary>
    /// Names binary, document and compressed document serialization choices.
    /// </summary>
    public enum SerializedFormat
    {
        Binary,
        Document,
        DocumentCompressed
    }

}
