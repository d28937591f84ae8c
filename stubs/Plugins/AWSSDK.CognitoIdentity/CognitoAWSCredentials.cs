// Stand-in for AWSSDK.CognitoIdentity's Amazon.CognitoIdentity.CognitoAWSCredentials (a sign-in service): anonymous credentials.
using Amazon;
using Amazon.Runtime;

namespace Amazon.CognitoIdentity
{
    /// <summary>No identity pool here: the client's requests go unsigned, as anonymous ones do.</summary>
    public class CognitoAWSCredentials : AnonymousAWSCredentials
    {
        public CognitoAWSCredentials(string identityPoolId, RegionEndpoint region)
        {
        }
    }
}
