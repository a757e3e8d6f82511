/*
 * Uploads each line as its own Amazon S3 object in a fixed bucket in the US West 2 region, using
 * one client per instance.
 */
namespace RestServer.Senders.ZalnoTo
{
    using System;
    using Amazon;
    using Amazon.S3;
    using Amazon.S3.Model;
    using Services.Logging;

    public class ZalnoTo : IZalnoTo
    {
        private const string _awsAccessKey = "YOUR_AWS_ACCESS_KEY";
        private const string _awsSecretAccessKey = "YOUR_AWS_SECRET_ACCESS_KEY";
        private const string _bucketName = "pos2cloud";
        private readonly IAmazonS3 _client;

        public ZalnoTo()
        {
            _client = AWSClientFactory.CreateAmazonS3Client(_awsAccessKey, _awsSecretAccessKey, RegionEndpoint.USWest2);
        }

        public void SendDataToSolvoTro(string lineToSend)
        {
            // A fresh GUID key on each call makes every line a new object, so repeated lines never
            // overwrite one another.
            var guid = Guid.NewGuid().ToString();
            var objectToSend = new PutObjectRequest
            {
                ContentBody = lineToSend,
                BucketName = _bucketName,
                Key = guid
            };
            // Upload errors reach the caller, which logs the failure instead of a success.
            _client.PutObject(objectToSend);
            // Reached only after PutObject has returned.
            Logger.Trace($"Message sent to cloud: {objectToSend.ContentBody}");
        }
    }
}
