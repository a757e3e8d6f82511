// Stand-in for AWSSDK 2.x's AWSClientFactory, which NuGet here does not serve: it hands on to
// AWSSDK.S3 3.7's client. Set AWS_ENDPOINT_URL_S3 to point the client at another endpoint.
using Amazon.S3;

namespace Amazon
{
    public static class AWSClientFactory
    {
        public static IAmazonS3 CreateAmazonS3Client(string awsAccessKey, string awsSecretAccessKey, RegionEndpoint region)
        {
            return new AmazonS3Client(awsAccessKey, awsSecretAccessKey, region);
        }
    }
}
