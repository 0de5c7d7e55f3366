/*
 * Checks DriverApiSerializer and SimpleDataEncoding. It covers the exact byte layout of one
 * message and round trips of nested objects, lists, strings, null fields and bools. It also checks
 * that input ending too early throws EndOfStreamException.
 */
using System.IO;
using drivers_api;
using Xunit;

namespace ThunderboltControlApp.Tests
{
    public class DriverApiEncodingTests
    {
        [Fact]
        public void FieldsTravelInOrderLittleEndianWithCountsAndNullMarkers()
        {
            var bytes = DriverApiSerializer.Serialize(new ApprovePciDeviceConnectionData
            {
                m_ConnectionID = 7,
                m_routeString = new byte[] { 1, 2 },
                m_uniqueID = null,
                m_approvalType = ApprovePciDeviceConnectionData.ApprovalTypes.ApprovedAlwaysAddToPreBoot
            });

            // Traced: m_ConnectionID is one byte, 7. m_routeString is a four-byte little-endian
            // count of 2 followed by bytes 1 and 2. The null m_uniqueID is a count of -1 (FF FF FF
            // FF). The approval type is the four-byte value 2.
            Assert.Equal(new byte[] { 7, 2, 0, 0, 0, 1, 2, 0xFF, 0xFF, 0xFF, 0xFF, 2, 0, 0, 0 }, bytes);
        }

        [Fact]
        public void NestedClassesListsStringsAndBoolsRoundTrip()
        {
            var topology = new TopologyInfo();
            // A non-ASCII character and an empty model name check that strings keep their text and
            // that empty stays distinct from null.
            topology.m_endPoints.Add(new EndPointInfo { m_vendorName = "Vendör", m_modelName = "", m_uniqueID = new byte[] { 9 }, m_routeString = new byte[] { 0, 3 }, m_state = 3, m_isInAcl = 1 });
            topology.m_interDomainConnections.Add(new InterDomainConnectionInfo { m_state = 4, m_remoteHostName = "host", m_routeString = new byte[] { 0, 1 } });
            var withEvent = new DriverEvent { m_event = DriverEvent.Event.DeviceTunneled, m_endPointInfo = topology.m_endPoints[0] };

            var topologyBack = DriverApiSerializer.Deserialize<TopologyInfo>(DriverApiSerializer.Serialize(topology));
            var eventBack = DriverApiSerializer.Deserialize<DriverEvent>(DriverApiSerializer.Serialize(withEvent));
            // A DriverEvent without an endpoint must come back with a null m_endPointInfo, not an
            // empty object.
            var noEndPoint = DriverApiSerializer.Deserialize<DriverEvent>(DriverApiSerializer.Serialize(new DriverEvent { m_event = DriverEvent.Event.TopologyChanged }));
            var info = DriverApiSerializer.Deserialize<DeviceInfo>(DriverApiSerializer.Serialize(new DeviceInfo { m_inSafeMode = true, m_firmwareVersion = "56:00" }));

            Assert.Equal("Vendör", topologyBack.m_endPoints[0].m_vendorName);
            Assert.Equal("", topologyBack.m_endPoints[0].m_modelName);
            Assert.Equal(new byte[] { 0, 3 }, topologyBack.m_endPoints[0].m_routeString);
            Assert.Equal(1, topologyBack.m_endPoints[0].m_isInAcl);
            Assert.Equal("host", topologyBack.m_interDomainConnections[0].m_remoteHostName);
            Assert.Equal(DriverEvent.Event.DeviceTunneled, eventBack.m_event);
            Assert.Equal(new byte[] { 9 }, eventBack.m_endPointInfo.m_uniqueID);
            Assert.Null(noEndPoint.m_endPointInfo);
            Assert.True(info.m_inSafeMode);
            // m_driverVersion was never set, so its null marker comes back as null.
            Assert.Null(info.m_driverVersion);
            Assert.Equal("56:00", info.m_firmwareVersion);
        }

        [Fact]
        public void ShortDataIsRejected()
        {
            var bytes = DriverApiSerializer.Serialize(new RemoveApprovedConnectionFromAcl { m_uniqueID = new byte[] { 1, 2, 3 } });

            // Cutting the encoded message to its first five bytes leaves its content incomplete.
            Assert.Throws<EndOfStreamException>(() => DriverApiSerializer.Deserialize<RemoveApprovedConnectionFromAcl>(bytes[..5]));
            // Four zero bytes are too few to fill a QueueControlIoctlData.
            Assert.Throws<EndOfStreamException>(() => SimpleDataEncoding.FromBytes<QueueControlIoctlData>(new byte[4]));
        }
    }
}
