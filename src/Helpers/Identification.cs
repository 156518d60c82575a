namespace Template.Helpers
{
    /// <summary>
    /// Player credentials; posted as JSON to the access token call and kept on the active user.
    /// </summary>
    [System.Serializable]
    public class Identification
    {
        public string username;
        public string password;

        public Identification()
        {

        }

        public Identification(string username, string password)
        {
            this.username = username;
            this.password = password;
        }
    }
}
