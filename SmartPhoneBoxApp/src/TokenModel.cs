/*
 * Pairs an access token string with an integer timespace value.
 */
namespace SmartPhoneBoxApp
{
    public struct TokenModel
    {
        public string token;
        public int timespace;
    }
}
