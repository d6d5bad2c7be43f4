using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace FanControl.Tests {
    //Starts the built program as a user does, against the device stand-in with a state file of each test's own
    public class CommandTests : IDisposable {
        const string FirmwareVersion = "1V2404S01";
        readonly string state = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".state");
        string unplugged = "0";

        public void Dispose() {
            File.Delete(state);
        }

        (int ExitCode, string Output) Run(params string[] args) {
            ProcessStartInfo start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true };
            start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "FanControl.dll"));
            foreach(string arg in args) {
                start.ArgumentList.Add(arg);
            }
            start.Environment["FANCONTROL_DEVICE_STATE"] = state;
            start.Environment["FANCONTROL_DEVICE_UNPLUGGED"] = unplugged;
            using Process process = Process.Start(start);
            string output = process.StandardOutput.ReadToEnd().Replace("\r\n", "\n");
            process.WaitForExit();
            return (process.ExitCode, output);
        }

        [Fact]
        public void HelpListsTheCommands() {
            (int exitCode, string output) = Run("-h");
            Assert.Equal(0, exitCode);
            Assert.Contains(" -v fw=$version\n", output);
            Assert.Contains(" -t $test_zone=r|g|b|w|off\n", output);
            Assert.Contains(" -SetFanDuty $Fan_ID=$FanDuty\n", output);
            Assert.Contains(" -Get_Fan_RPM_Mode\n -Log\n", output);
        }

        [Fact]
        public void FirmwareVersionReadsAsTheSame() {
            Assert.Equal((0, "Read Firmware version:" + FirmwareVersion + "\nFirmware version is the same.\n"), Run("-v", "fw=" + FirmwareVersion));
        }

        [Fact]
        public void SetFanDutyOfOneFanShowsInItsRpm() {
            Assert.Equal((0, "Command Executed Successfully\n"), Run("-SetFanDuty", "2=40"));
            Assert.Equal((0, "Fan[1] RPM= 1500\nFan[2] RPM= 1200\nFan[3] RPM= 1500\nFan[4] RPM= 1500\nFan[5] RPM= 1500\nFan[6] RPM= 1500\n"), Run("-Get_Fan_RPM_Mode"));
        }

        [Fact]
        public void SetFanDutyOfFanZeroSetsAllSix() {
            Assert.Equal((0, "Command Executed Successfully\n"), Run("-SetFanDuty", "0=20"));
            Assert.Equal((0, "Fan[1] RPM= 600\nFan[2] RPM= 600\nFan[3] RPM= 600\nFan[4] RPM= 600\nFan[5] RPM= 600\nFan[6] RPM= 600\n"), Run("-Get_Fan_RPM_Mode"));
        }

        [Fact]
        public void ColourOfOneZoneShowsInTheLog() {
            Assert.Equal((0, "Command Executed Successfully\n"), Run("-t", "3=g"));
            Assert.Equal((0, "MCU Data Log = \n00 00 00 00 00 00 00 FF 00 00 00 00 00 00 00 00 00 00 "), Run("-Log"));
        }

        [Fact]
        public void ColourOfZoneZeroSetsAllSix() {
            Assert.Equal((0, "Command Executed Successfully\n"), Run("-t", "0=r"));
            Assert.Equal((0, "MCU Data Log = \nFF 00 00 FF 00 00 FF 00 00 FF 00 00 FF 00 00 FF 00 00 "), Run("-Log"));
        }

        [Fact]
        public void UpdateModeIsEntered() {
            (int exitCode, string output) = Run("-u");
            Assert.Equal(0, exitCode);
            Assert.StartsWith("Enter into Update FW Mode Successfully\nSubsequently,apply the tool", output);
        }

        [Fact]
        public void MalformedCommandsAreRefused() {
            Assert.Equal((1, "Input command format is incorrect.\nPlease input -h to show usage.\n"), Run());
            const string incorrect = "Input test command format is incorrect.\nPlease input -h to show usage.\n";
            Assert.Equal((7, incorrect), Run("-x"));
            Assert.Equal((7, incorrect), Run("-v", "1V2404S01"));
            Assert.Equal((7, incorrect), Run("-t"));
            Assert.Equal((7, incorrect), Run("-t", "7=r"));
            Assert.Equal((7, incorrect), Run("-SetFanDuty", "2-40"));
            Assert.Equal((7, incorrect), Run("-SetFanDuty", "7=40"));
            Assert.Equal((7, incorrect), Run("-SetFanDuty", "2=300"));
        }

        [Fact]
        public void AnotherFirmwareVersionIsNotTheSame() {
            Assert.Equal((9, "Read Firmware version:" + FirmwareVersion + "\nFirmware version is not the same.\n"), Run("-v", "fw=24413"));
        }

        [Fact]
        public void UnpluggedDeviceFailsToConnect() {
            unplugged = "1";
            Assert.Equal((2, "Connect to device failed.\n"), Run("-u"));
            Assert.Equal((2, "Connect to device failed.\n"), Run("-Get_Fan_RPM_Mode"));
            Assert.Equal((2, "Connect to device failed.\n"), Run("-Log"));
        }
    }
}
