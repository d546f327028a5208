/*
 * Drives NGC3 against a DeviceStandIn process over a pty, connecting with a "COM<n> TEXT"
 * resource. Each test sets remote mode, ion gauges, relays and bake, then checks one
 * StatusReport's state flags and per-gauge entries. Gauges come back in the order Ig1, Pirani1,
 * Pirani2, Ig2, so Gauges[0] and Gauges[3] are the two ion gauges.
 */
using SMD3API;
using Xunit;
using static SMD3API.NGC3;

namespace ValberioLansatix.Tests
{
    // SMD3API.NGC3 against the NGC3 stand-in: the status report after remote mode, gauge, relay and bake commands.
    public class Ngc3StandInTests
    {
        [Fact]
        public void ConnectsAndReportsWhatItWasSet()
        {
            using (var device = new DeviceStandIn("ngc3"))
            {
                var ngc3 = new NGC3();
                Assert.True(ngc3.Connect(device.Port + " TEXT"));
                Assert.True(ngc3.Connect(device.Port + " TEXT")); // ConnectCommand on a Disconnected NGC3 whose port stayed open
                ngc3.SetRemote(true);
                ngc3.StartIg(1, true);
                ngc3.SetRelay(Relays.B, true);
                ngc3.SetBake(true);
                StatusReport report = ngc3.GetStatusReport();
                // StartIg(1, …) selects the second ion gauge, so Ig2Selected joins RemoteMode; the
                // whole flag value is compared, so no other state bit may be set.
                Assert.Equal(States.RemoteMode | States.Ig2Selected, report.Status);
                Assert.Equal(Relays.B, report.Relays);
                Assert.Equal(new[] { Gauge.Ig1, Gauge.Pirani1, Gauge.Pirani2, Gauge.Ig2 }, System.Array.ConvertAll(report.Gauges, g => g.Gauge));
                Assert.False(report.Gauges[0].Status.HasFlag(GaugeStatus.Operating));
                // HasFlag with two ORed flags needs both bits: IG2 must be operating and
                // controlling the bake, while IG1 at index 0 stays off.
                Assert.True(report.Gauges[3].Status.HasFlag(GaugeStatus.Operating | GaugeStatus.ControllingBakout));
                Assert.Equal(2e-9, report.Gauges[3].Pressure);
                Assert.Equal(Units.Torr, report.Gauges[3].Units);

                ngc3.StopIg();
                ngc3.SetRemote(false);
                ngc3.SelectIg(0);
                report = ngc3.GetStatusReport();
                Assert.False(report.Gauges[3].Status.HasFlag(GaugeStatus.Operating));
                // With the gauge stopped, remote mode off and SelectIg(0) sent, the report is
                // expected to drop RemoteMode yet keep Ig2Selected.
                Assert.Equal(States.Ig2Selected, report.Status);
                ngc3.Disconnect();
            }
        }

        // What NGC3ViewModel reads from a report: each gauge's type and pressure, the bake temperature; IG1 on at 0.5 and off.
        [Fact]
        public void ReportsGaugeTypesPressuresAndBakeTemperature()
        {
            using (var device = new DeviceStandIn("ngc3"))
            {
                var ngc3 = new NGC3();
                Assert.True(ngc3.Connect(device.Port + " TEXT"));
                ngc3.SetRemote(true);
                ngc3.StartIg(0, false);
                ngc3.SetBake(true);
                StatusReport report = ngc3.GetStatusReport();
                Assert.Equal(new[] { GaugeType.Ion, GaugeType.Pirani, GaugeType.Pirani, GaugeType.Ion }, System.Array.ConvertAll(report.Gauges, g => g.Type));
                // Pressures by position: the running IG1 reads 1e-9, both Piranis read 1e-3, and
                // the idle IG2 reads 0.
                Assert.Equal(new[] { 1e-9, 1e-3, 1e-3, 0 }, System.Array.ConvertAll(report.Gauges, g => g.Pressure));
                Assert.Equal(States.RemoteMode, report.Status);
                Assert.True(report.Gauges[0].Status.HasFlag(GaugeStatus.Operating | GaugeStatus.ControllingBakout));
                Assert.Equal(150, report.BakeTemperature);

                ngc3.SetBake(false);
                ngc3.StopIg();
                report = ngc3.GetStatusReport();
                // Stopping IG1 drops its pressure to 0 while the Piranis keep 1e-3; bake off takes
                // the temperature from 150 back to 25.
                Assert.Equal(new[] { 0, 1e-3, 1e-3, 0 }, System.Array.ConvertAll(report.Gauges, g => g.Pressure));
                Assert.Equal(25, report.BakeTemperature);
                ngc3.Disconnect();
            }
        }

        [Fact]
        public void ConnectRefusesAnotherDevice()
        {
            using (var device = new DeviceStandIn("smd3"))
                Assert.False(new NGC3().Connect(device.Port + " TEXT"));
        }
    }
}
