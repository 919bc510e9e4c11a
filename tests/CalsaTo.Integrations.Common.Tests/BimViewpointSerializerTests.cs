/*
 * Checks that the serializer from IsolatedServicesProvider turns a CapturedView JSON into protobuf
 * bytes and back without losing the orthogonal camera or the clipping planes.
 */
using CalsaTo.Integrations.Common.ProtobufSerialization.Messages;
using Google.Protobuf;
using Xunit;

namespace CalsaTo.Integrations.Common.Tests
{
    public class BimViewpointSerializerTests
    {
        [Fact]
        public void IsolatedSerializerRoundTripsCameraAndClippingPlanes()
        {
            var serializer = new IsolatedServicesProvider().BimViewpointSerializer;
            var viewDetails = new ViewDetails
            {
                OrthogonalCamera = new OrthogonalCamera
                {
                    CameraViewPoint = new PointOrDirection { X = 1, Y = 2, Z = 3 },
                    CameraDirection = new PointOrDirection { X = 0, Y = 0, Z = -1 },
                    CameraUpVector = new PointOrDirection { Y = 1 },
                    ViewFrustumWidth = 40,
                    AspectRatio = 1.5
                },
                ClippingPlanes =
                {
                    new ClippingPlane { Position = new PointOrDirection { Z = 5 }, Normal = new PointOrDirection { Z = 1 } },
                    new ClippingPlane { Position = new PointOrDirection { X = -2 }, Normal = new PointOrDirection { X = -1 } }
                }
            };
            // Wraps the view details in CapturedView JSON next to a Title; only ViewDetails is
            // compared afterwards.
            var json = "{\"ViewDetails\":" + JsonFormatter.Default.Format(viewDetails) + ",\"Title\":\"ignored\"}";

            var bytes = serializer.Serialize(json);

            var read = CapturedView.Parser.ParseFrom(bytes).ViewDetails;
            Assert.Equal(viewDetails, read);
            // ViewFrustumHeight was never set, so after the round trip its presence flag must
            // still be false rather than set to 0.
            Assert.False(read.OrthogonalCamera.HasViewFrustumHeight);
            // The JSON that Deserialize returns must parse back to the same view details.
            Assert.Equal(viewDetails, JsonParser.Default.Parse<CapturedView>(serializer.Deserialize(bytes)).ViewDetails);
        }
    }
}
