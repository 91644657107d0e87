namespace VRPrototype.VoiceRecognition.SpeechToTextService
{
    /// <summary>
    /// google cloud platform service key for google cloud speech to text data
    ///     {
    ///       "type": "",
    ///       "project_id": "",
    ///       "private_key_id": "",
    ///       "private_key": "",
    ///       "client_email": "",
    ///       "client_id": "",
    ///       "auth_uri": "",
    ///       "token_uri": "",
    ///       "auth_provider_x509_cert_url": "",
    ///       "client_x509_cert_url": ""
    ///     }
    /// </summary>
    public class GcpData
    {
        /// <summary>
        /// service_account
        /// </summary>
        public string type;
        /// <summary>
        /// google project id
        /// </summary>
        public string project_id;
        /// <summary>
        /// Field names mirror the JSON keys listed above; renaming one breaks mapping by name.
        /// </summary>
        public string private_key_id;
        /// <summary>
        /// Holds the private key text from the service account key file; it is the signing secret,
        /// so keep it out of logs and source control.
        /// </summary>
        public string private_key;
        /// <summary>
        /// service account name
        ///   xxx.iam.gserviceaccount.com
        /// </summary>
        public string client_email;
        public string client_id;
        public string auth_uri;
        /// <summary>
        /// OAuth 2.0 token endpoint for the service account.
        /// </summary>
        public string token_uri;
        public string auth_provider_x509_cert_url;
        public string client_x509_cert_url;
    }
}
