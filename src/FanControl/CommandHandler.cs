/*
 * Command-line tool whose Main matches the first argument against command strings from
 * Resources.StringTable and hands off to one static method of the nested DeviceCommands class,
 * turning that method's result into the process exit code. Each device method builds an
 * HIDInterface and fills a HidDevice with the same vID, pID and serial. If Connect fails, the
 * method returns 2 and does nothing else. On success it sends one or more 61-byte request arrays,
 * with a command byte at index 1, and may read one response. It then runs DisConnect, CloseHandle
 * on the stored device handle and Dispose, in that order. No state is kept between calls: each
 * command opens and releases its own connection.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using SnowBall_Lighting_Fan_CMD;

namespace FanControl {
    class CommandHandler {
		/// <summary>
		/// Imported so the device methods can close the raw handle kept in
		/// hid.oSp.hIO_hidDeviceHandle after DisConnect; no caller looks at the int it returns.
		/// </summary>
		[DllImport("kernel32.dll", EntryPoint = "CloseHandle")]
		static extern int CloseHandle(IntPtr handle);
		
		/// <summary>
		/// Exit codes are 0 on success, 1 with no arguments, 7 for an unknown command or a
		/// malformed second argument, and 9 when the version check finds a mismatch. Otherwise the
		/// code is the nonzero value a DeviceCommands method returned, which is 2 when the device
		/// cannot be connected.
		/// </summary>
		static int Main(string[] args) {
			string expectedVersion = String.Empty;
			string currentVersion = String.Empty;
			int separatorIndex = -1;
			int result = 0;
			if(args.Length>0)
			{
				// Commands are compared with ==, so matching is exact and case-sensitive, unlike
				// zone and color names, which the DeviceCommands methods compare
				// case-insensitively.
				if(args[0] == Resources.StringTable.GetEntry09())
				{
					//輸出Help
					CommandHandler.DeviceCommands.ShowHelp();
				}
				else if(args[0] == Resources.StringTable.GetEntry10())
				{
				    // The version check needs a second argument containing the GetEntry11 or
				    // GetEntry12 text; without one it falls to the usage message and exit code 7.
				    if(args.Length > 1 && (args[1].Contains(Resources.StringTable.GetEntry11()) || args[1].Contains(Resources.StringTable.GetEntry12())))
				    {
	                    //取得燈效序號
						separatorIndex = -1;
						expectedVersion = String.Empty;
						// The expected value is everything after the last '=', so text ending in
						// =AB12 yields AB12. With no '=', LastIndexOf gives -1 and Substring(0)
						// keeps the whole argument.
						separatorIndex = args[1].LastIndexOf('=');
				        expectedVersion = args[1].Substring(separatorIndex+1);
						
						//執行方法回傳取值
						result = CommandHandler.DeviceCommands.ReadDeviceInfo(out currentVersion);
	
						//判斷回傳結果
						if(result!=0){
						    Console.WriteLine(Resources.StringTable.GetEntry13());
						    return result;
						}
						// The value read from the device is passed as a format argument. The
						// comparison below ignores case, so a mismatch in letter case alone still
						// counts as equal and returns 0.
						Console.WriteLine(Resources.StringTable.GetEntry14(),currentVersion);
						//比較序號 相同為true 不同為false
						if(String.Compare(expectedVersion, currentVersion, true)==0)
						{
							Console.WriteLine(Resources.StringTable.GetEntry15());
							return 0;
							
						}else{
							Console.WriteLine(Resources.StringTable.GetEntry16());
							return 9;
						}
				    }
				    else
				    {
				        Console.WriteLine(Resources.StringTable.GetEntry17());
						Console.WriteLine(Resources.StringTable.GetEntry18());
						return 7;
				    }
				}
				else if(args[0] == Resources.StringTable.GetEntry19())
				{
					// ReadSensorValues prints its own output, so Main only adds a message when it
					// fails.
					result = CommandHandler.DeviceCommands.ReadSensorValues();
					if(result!=0){
						Console.WriteLine(Resources.StringTable.GetEntry13());
						return result;
					}
					return 0;
				}
				else if(args[0] == Resources.StringTable.GetEntry20())
				{
				    //取得各區塊顏色
					result = CommandHandler.DeviceCommands.ReadRawReport();
					if(result!=0){
						Console.WriteLine(Resources.StringTable.GetEntry13());
						return result;
					}
					return 0;
				}
				else if(args[0] == Resources.StringTable.GetEntry21())
				{
					// The part of the second argument before the first '=' must be one of the
					// seven IsZone names. The part after it goes to SetLedColor as the color name
					// without a check; SetLedColor turns an unknown color into all-zero color
					// bytes.
					if(args.Length > 1 && args[1].Contains(Resources.StringTable.GetEntry22()) && CommandHandler.DeviceCommands.IsZone(args[1].Split('=')[0]))
					{
						//執行方法回傳取值
						string[] parts = args[1].Split('=');
						// Split on '=' means parts[1] ends at a second '=' if the argument has
						// one.
						result = CommandHandler.DeviceCommands.SetLedColor(parts[0], parts[1]);
						if(result!=0){
							Console.WriteLine(Resources.StringTable.GetEntry13());
							return result;
						}
						Console.WriteLine(Resources.StringTable.GetEntry23());
						return 0;
					}
					else
					{
						Console.WriteLine(Resources.StringTable.GetEntry17());
						Console.WriteLine(Resources.StringTable.GetEntry18());
						return 7;
					}
				}
				else if(args[0] == Resources.StringTable.GetEntry24())
				{
					// Same test as the color command, plus the text after the first '=' must parse
					// as a Byte (0–255). This keeps the Convert.ToByte calls in SetFanDuty within
					// range; for example, 300 fails here and exits with 7.
					if(args.Length > 1 && args[1].Contains(Resources.StringTable.GetEntry22()) && CommandHandler.DeviceCommands.IsZone(args[1].Split('=')[0]) && Byte.TryParse(args[1].Split('=')[1], out _))
					{
						//執行方法回傳取值
						string[] parts = args[1].Split('=');
						result = CommandHandler.DeviceCommands.SetFanDuty(parts[0], parts[1]);
						if(result!=0){
							Console.WriteLine(Resources.StringTable.GetEntry13());
							return result;
						}
						Console.WriteLine(Resources.StringTable.GetEntry23());
						return 0;
					}
					else
					{
						Console.WriteLine(Resources.StringTable.GetEntry17());
						Console.WriteLine(Resources.StringTable.GetEntry18());
						return 7;
					}
				}
				else if(args[0] == Resources.StringTable.GetEntry25() )
				{
					// EnterUpdateMode only sends a request and reads nothing back; on success two
					// fixed lines follow.
					result = CommandHandler.DeviceCommands.EnterUpdateMode();
					if(result!=0)
					{
						Console.WriteLine(Resources.StringTable.GetEntry13());
						return result;
					}
					Console.WriteLine(Resources.StringTable.GetEntry26());
					Console.WriteLine(Resources.StringTable.GetEntry27());
					return 0;
				}
				else
				{
					//問號操作說明
					Console.WriteLine(Resources.StringTable.GetEntry17());
					Console.WriteLine(Resources.StringTable.GetEntry18());
					return 7;
				}
			}
			else{
				// No arguments at all gives exit code 1, which is separate from the 7 used for bad
				// arguments.
				Console.WriteLine(Resources.StringTable.GetEntry28());
				Console.WriteLine(Resources.StringTable.GetEntry18());
				return 1;
			}
			
			// Reached only after the help branch, since every other branch returns earlier.
			return 0;
		}
		
		/// <summary>
		/// One static method per device operation, each self-contained: connect, exchange reports,
		/// release. Each returns 0 on success or 2 when Connect fails, as a ushort that Main widens
		/// to int.
		/// </summary>
		public class DeviceCommands {
			//輸出統一說明
			public static void ShowHelp() {
				// Prints GetEntry29 through GetEntry42 in a fixed order, with GetEntry32 repeated
				// as a separator. GetEntry25 is the same string Main matches for the update
				// command, and GetEntry27 is also printed after a successful update.
				Console.WriteLine(Resources.StringTable.GetEntry29());
				Console.WriteLine(Resources.StringTable.GetEntry30());
				Console.WriteLine(Resources.StringTable.GetEntry31());
				Console.WriteLine(Resources.StringTable.GetEntry32());
				
				Console.WriteLine(Resources.StringTable.GetEntry33());
				Console.WriteLine(Resources.StringTable.GetEntry34());
				Console.WriteLine(Resources.StringTable.GetEntry35());
				Console.WriteLine(Resources.StringTable.GetEntry32());
				
				Console.WriteLine(Resources.StringTable.GetEntry25());
				Console.WriteLine(Resources.StringTable.GetEntry36());
				Console.WriteLine(Resources.StringTable.GetEntry27());
				Console.WriteLine(Resources.StringTable.GetEntry37());
				Console.WriteLine(Resources.StringTable.GetEntry38());
				Console.WriteLine(Resources.StringTable.GetEntry39());
				Console.WriteLine(Resources.StringTable.GetEntry40());
				Console.WriteLine(Resources.StringTable.GetEntry41());
				Console.WriteLine(Resources.StringTable.GetEntry42());
				
			}
			
			
			//取得目前顏色
			public static ushort ReadDeviceInfo(out string info) {
				// Sends command byte 0x20 and decodes the reply into one string. If the connection
				// fails, info is set to empty before 2 is returned, so the out parameter is always
				// assigned.
				HIDInterface hid = new HIDInterface();
				HIDInterface.HidDevice device = new HIDInterface.HidDevice();
				device.vID = 0x0416;			
				device.pID = 0x5020;			
				device.serial = Resources.StringTable.GetEntry43();		
				
				if(hid.Connect(device))
				{
				    //取得EC內存儲之顏色Data
					byte[] request = new byte[61];
					request[1] = 0x20;
					hid.Send_iohandle(request, 64);
					byte[] buffer= new byte[61];
	
					// The returned array is read from index 1 on; none of these methods reads
					// index 0 of a response.
					byte[] response = hid.ReadMCUData(buffer, 64);
					string[] parts = new string[7];
				    // Bytes 1, 3, 4 and 6 become decimal numbers, bytes 2 and 5 become single
				    // ASCII characters, and byte 7 becomes an ASCII character only when it is
				    // nonzero.
				    parts[0] = response[1].ToString();
				    parts[1] = Encoding.ASCII.GetString(response,2,1);
				    parts[2] = response[3].ToString();
					// Single-digit values (0–9) get GetEntry44 prepended. For example, byte 3 = 7
					// gives "7" of length 1 and is prefixed, while 12 is left as is.
					if(parts[2].Length <2) {
						parts[2] = Resources.StringTable.GetEntry44() + parts[2];
					}
				    parts[3] = response[4].ToString();
					if(parts[3].Length <2) {
						parts[3] = Resources.StringTable.GetEntry44() + parts[3];
					}
				    parts[4] = Encoding.ASCII.GetString(response,5,1);
				    parts[5] = response[6].ToString();
					if(parts[5].Length <2) {
						parts[5] = Resources.StringTable.GetEntry44() + parts[5];
					}
				    // When byte 7 is zero, parts[6] stays null; string.Concat treats null as
				    // empty, so the result has one piece fewer.
				    if(response[7] != 0) {
						parts[6] = Encoding.ASCII.GetString(response,7,1);
					}
				    info = string.Concat(parts);
				    // Release order is DisConnect, then CloseHandle on the stored handle, then
				    // Dispose. Every device method repeats this order, only on its success path.
				    hid.DisConnect();
                    //關閉硬體
				    CommandHandler.CloseHandle(hid.oSp.hIO_hidDeviceHandle);
				    hid.Dispose();
				    return 0;
	
				}
				info = String.Empty;
				return 2;
			}
	
			//取得LED燈板設定值
	
			public static ushort ReadSensorValues(){
			HIDInterface hid = new HIDInterface();
			HIDInterface.HidDevice device = new HIDInterface.HidDevice();
			device.vID = 0x0416;			
			device.pID = 0x5020;			
			device.serial = Resources.StringTable.GetEntry43();		
			
				if(hid.Connect(device))
				{
				    //Write
					byte[] request = new byte[61];
					// This request carries two command bytes, 0x15 at index 1 and 0x20 at index 2.
					request[1] = 0x15; 
					request[2] = 0x20; 
					hid.Send_iohandle(request, 64);
					byte[] buffer= new byte[61];
					byte[] response = hid.ReadMCUData(buffer, 64);
	
					// Zones 1 to 6 read response bytes 4 to 9, and each byte is multiplied by 100.
					// A byte of 12 prints as 1200, and the largest possible value is 25500.
					for(int zone =1; zone<7;zone++) {
						int value = response[zone+3] * 100;
						Console.WriteLine(Resources.StringTable.GetEntry45(),zone,value.ToString());
					}	
				    hid.DisConnect();//關閉硬體
                    //關閉硬體
				    CommandHandler.CloseHandle(hid.oSp.hIO_hidDeviceHandle);
				    hid.Dispose();
				    return 0;
				}
				return 2;
			}
	
			//取得各區塊顏色
			public static ushort ReadRawReport(){
			HIDInterface hid = new HIDInterface();
			HIDInterface.HidDevice device = new HIDInterface.HidDevice();
			device.vID = 0x0416;			
			device.pID = 0x5020;			
			device.serial = Resources.StringTable.GetEntry43();		
			
				if(hid.Connect(device))
				{
				    //Write
					byte[] request = new byte[61];
					// Command byte 0x21 with no further request data.
					request[1] = 0x21; 
					hid.Send_iohandle(request, 64);
					byte[] buffer= new byte[61];
					byte[] response = hid.ReadMCUData(buffer, 64);
	
					Console.WriteLine(Resources.StringTable.GetEntry46());
					// Prints response bytes 1 to 18, each formatted with GetEntry47 and followed
					// by GetEntry48. Console.Write is used, so all values share one line and no
					// newline follows the last.
					for(int index =1; index<19;index++) {
					Console.Write(response[index].ToString(Resources.StringTable.GetEntry47()) + Resources.StringTable.GetEntry48());//輸出16進位
					}				
				    hid.DisConnect();//關閉硬體
                    //關閉硬體
				    CommandHandler.CloseHandle(hid.oSp.hIO_hidDeviceHandle);
				    hid.Dispose();
					return 0;
				}
				return 2;
			}
	
	
		/******
		*專用指令
		***/

			//區塊編號 0~6
			public static bool IsZone(string zone) {
				// Seven accepted names. SetLedColor and SetFanDuty treat GetEntry44 as the
				// whole-device case; GetEntry54 to GetEntry59 select single zones.
				string[] zones = { Resources.StringTable.GetEntry44(), Resources.StringTable.GetEntry54(), Resources.StringTable.GetEntry55(), Resources.StringTable.GetEntry56(), Resources.StringTable.GetEntry57(), Resources.StringTable.GetEntry58(), Resources.StringTable.GetEntry59() };
				// Matching ignores case; an empty or unknown name returns false.
				return Array.Exists(zones, id => String.Compare(zone, id, true)==0);
			}

			//自訂Logo顏色
			public static ushort SetLedColor(string zone, string color) {
				// The report has 0x12 at index 1, 0x01 at index 2, color bytes at 7 to 9, 0xFF at
				// 47 and a zone code at 53.
				HIDInterface hid = new HIDInterface();
				HIDInterface.HidDevice device = new HIDInterface.HidDevice();
				device.vID = 0x0416;			
				device.pID = 0x5020;			
				device.serial = Resources.StringTable.GetEntry43();		
				
				if(hid.Connect(device)){
					//如果是 Global
					if(String.Compare(zone, Resources.StringTable.GetEntry44(), true)==0)
					{
					    byte[] globalReport = new byte[61];
						globalReport[1] = 0x12;
					    globalReport[2] = 0x01;
						//決定燈效模式 - 自訂Logo
						//決定顏色 Color
						if(String.Compare(color, Resources.StringTable.GetEntry49(), true)==0) {
							// Each known color name sets bytes 7, 8 and 9 to a fixed pattern of
							// 0x00 and 0xFF. An unknown name leaves all three at zero, the same
							// bytes as the GetEntry53 case.
							globalReport[7] = 0xFF;
							globalReport[8] = 0x00;
							globalReport[9] = 0x00;
						}else if(String.Compare(color, Resources.StringTable.GetEntry50(), true)==0) {
							globalReport[7] = 0x00;
							globalReport[8] = 0xFF;
							globalReport[9] = 0x00;
						}else if(String.Compare(color, Resources.StringTable.GetEntry51(), true)==0) {
							globalReport[7] = 0x00;
							globalReport[8] = 0x00;
							globalReport[9] = 0xFF;
						}else if(String.Compare(color, Resources.StringTable.GetEntry52(), true)==0) {
							globalReport[7] = 0xFF;
							globalReport[8] = 0xFF;
							globalReport[9] = 0xFF;
						}else if(String.Compare(color, Resources.StringTable.GetEntry53(), true)==0) {
							globalReport[7] = 0x00;
							globalReport[8] = 0x00;
							globalReport[9] = 0x00;
						}
						
						globalReport[47] = 0xFF;
						globalReport[60] = 0;
						// The same report is sent six times, changing only byte 53 from 21 to 26
						// (0x15–0x1A). These are the same codes the single-zone branch uses for
						// GetEntry54 through GetEntry59.
						for(int zoneId = 21; zoneId < 27; zoneId++) {
							globalReport[53] =Convert.ToByte(zoneId);
							hid.Send_iohandle(globalReport, 64);
						}

						hid.DisConnect();
		                //關閉硬體
	                    CommandHandler.CloseHandle(hid.oSp.hIO_hidDeviceHandle);
	                    hid.Dispose();					
						
					} else {//else Zone1~6
					    byte[] zoneReport = new byte[61];
						zoneReport[1] = 0x12;
					    zoneReport[2] = 0x01;
						//決定燈效模式 - 自訂Logo
						//決定顏色
						if(String.Compare(color, Resources.StringTable.GetEntry49(), true)==0) {
							zoneReport[7] = 0xFF;
							zoneReport[8] = 0x00;
							zoneReport[9] = 0x00;
						}else if(String.Compare(color, Resources.StringTable.GetEntry50(), true)==0) {
							zoneReport[7] = 0x00;
							zoneReport[8] = 0xFF;
							zoneReport[9] = 0x00;
						}else if(String.Compare(color, Resources.StringTable.GetEntry51(), true)==0) {
							zoneReport[7] = 0x00;
							zoneReport[8] = 0x00;
							zoneReport[9] = 0xFF;
						}else if(String.Compare(color, Resources.StringTable.GetEntry52(), true)==0) {
							zoneReport[7] = 0xFF;
							zoneReport[8] = 0xFF;
							zoneReport[9] = 0xFF;
						}else if(String.Compare(color, Resources.StringTable.GetEntry53(), true)==0) {
							zoneReport[7] = 0x00;
							zoneReport[8] = 0x00;
							zoneReport[9] = 0x00;
						}
						
						// Zone names map to byte 53 codes 0x15 to 0x1A. GetEntry44 never reaches
						// this branch, and a name outside the list leaves byte 53 at 0, since this
						// method does not call IsZone itself.
						zoneReport[47] = 0xFF;
			            //決定方塊區域
						if(String.Compare(zone, Resources.StringTable.GetEntry54(), true)==0) {
							zoneReport[53] = 0x15;
						}else if(String.Compare(zone, Resources.StringTable.GetEntry55(), true)==0) {
							zoneReport[53] = 0x16;
						}else if(String.Compare(zone, Resources.StringTable.GetEntry56(), true)==0) {
							zoneReport[53] = 0x17;
						}else if(String.Compare(zone, Resources.StringTable.GetEntry57(), true)==0) {
							zoneReport[53] = 0x18;
						}else if(String.Compare(zone, Resources.StringTable.GetEntry58(), true)==0) {
							zoneReport[53] = 0x19;
						}else if(String.Compare(zone, Resources.StringTable.GetEntry59(), true)==0) {
							zoneReport[53] = 0x1a;
						}
						zoneReport[60] = 0;
						// A single report is sent for one zone, compared with six in the
						// whole-device branch.
						hid.Send_iohandle(zoneReport, 64);
						hid.DisConnect();
		                //關閉硬體
	                    CommandHandler.CloseHandle(hid.oSp.hIO_hidDeviceHandle);
	                    hid.Dispose();
						
					}
				    // Both branches return 0 once connected; failed sends are not detected here.
				    return 0;
				}
				return 2;				
			}
					
			//自訂區塊亮度
			public static ushort SetFanDuty(string zone, string level) {
				// Uses command bytes 0x16 and 0x21 and six per-zone slots at indices 5 to 10.
				// level goes through Convert.ToByte, so it must be a decimal string from 0 to 255,
				// which Main checks beforehand.
				HIDInterface hid = new HIDInterface();
				HIDInterface.HidDevice device = new HIDInterface.HidDevice();
				device.vID = 0x0416;			
				device.pID = 0x5020;			
				device.serial = Resources.StringTable.GetEntry43();		
				
				if(hid.Connect(device)){
					//如果是 Global
					if(String.Compare(zone, Resources.StringTable.GetEntry44(), true)==0)
					{
					    byte[] globalReport = new byte[61];
						globalReport[1] = 0x16;
					    globalReport[2] = 0x21;
						// Each pass fills one more slot and sends, so six reports go out. The
						// first has only index 5 set; the last has indices 5 to 10 all equal to
						// level. For example, level 50 ends as six bytes of 0x32.
						for(int index =5; index<11;index++) {
							globalReport[index] = Convert.ToByte(level);
							hid.Send_iohandle(globalReport, 64);
						}
						
						hid.DisConnect();
		                //關閉硬體
	                    CommandHandler.CloseHandle(hid.oSp.hIO_hidDeviceHandle);
	                    hid.Dispose();
						
					} else {//else Zone1~6
					    byte[] zoneReport = new byte[61];
						zoneReport[1] = 0x16;
					    zoneReport[2] = 0x21;
			            //決定方塊區域
						if(String.Compare(zone, Resources.StringTable.GetEntry54(), true)==0) {
							// Each single-zone case puts level in its own slot (GetEntry54 at
							// index 5 up to GetEntry59 at index 10) and 0xFF in the other five. An
							// unmatched name leaves all six slots at zero.
							zoneReport[5] = Convert.ToByte(level);
							zoneReport[6] = 0xFF;
							zoneReport[7] = 0xFF;
							zoneReport[8] = 0xFF;
							zoneReport[9] = 0xFF;
							zoneReport[10] = 0xFF;
						}else if(String.Compare(zone, Resources.StringTable.GetEntry55(), true)==0) {
							zoneReport[5] = 0xFF;
							zoneReport[6] = Convert.ToByte(level);
							zoneReport[7] = 0xFF;
							zoneReport[8] = 0xFF;
							zoneReport[9] = 0xFF;
							zoneReport[10] = 0xFF;
						}else if(String.Compare(zone, Resources.StringTable.GetEntry56(), true)==0) {
							zoneReport[5] = 0xFF;
							zoneReport[6] = 0xFF;
							zoneReport[7] = Convert.ToByte(level);
							zoneReport[8] = 0xFF;
							zoneReport[9] = 0xFF;
							zoneReport[10] = 0xFF;
						}else if(String.Compare(zone, Resources.StringTable.GetEntry57(), true)==0) {
							zoneReport[5] = 0xFF;
							zoneReport[6] = 0xFF;
							zoneReport[7] = 0xFF;
							zoneReport[8] = Convert.ToByte(level);
							zoneReport[9] = 0xFF;
							zoneReport[10] = 0xFF;
						}else if(String.Compare(zone, Resources.StringTable.GetEntry58(), true)==0) {
							zoneReport[5] = 0xFF;
							zoneReport[6] = 0xFF;
							zoneReport[7] = 0xFF;
							zoneReport[8] = 0xFF;
							zoneReport[9] = Convert.ToByte(level);
							zoneReport[10] = 0xFF;
						}else if(String.Compare(zone, Resources.StringTable.GetEntry59(), true)==0) {
							zoneReport[5] = 0xFF;
							zoneReport[6] = 0xFF;
							zoneReport[7] = 0xFF;
							zoneReport[8] = 0xFF;
							zoneReport[9] = 0xFF;
							zoneReport[10] = Convert.ToByte(level);
						}
					    // One report covers all six slots, so only the chosen slot differs from
					    // 0xFF.
					    hid.Send_iohandle(zoneReport, 64);
						
						hid.DisConnect();
		                //關閉硬體
	                    CommandHandler.CloseHandle(hid.oSp.hIO_hidDeviceHandle);
	                    hid.Dispose();
					}
				    return 0;
				}
				return 2;				
			}
			
			public static ushort EnterUpdateMode() {
				HIDInterface hid = new HIDInterface();
				HIDInterface.HidDevice device= new HIDInterface.HidDevice();
				device.vID = 0x0416;			
				device.pID = 0x5020;			
				device.serial = Resources.StringTable.GetEntry43();		
				
				if(hid.Connect(device)) {
				    byte[] request = new byte[61];
					// Command byte 0x30 is sent and nothing is read back before the connection is
					// released.
					request[1] = 0x30;
				    hid.Send_iohandle(request, 64);
					
					hid.DisConnect();
		            //關閉硬體
	                CommandHandler.CloseHandle(hid.oSp.hIO_hidDeviceHandle);
	                hid.Dispose();
					return 0;
				}
				return 2;
			}
		}
		
    }
}
