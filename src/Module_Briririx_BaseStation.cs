/*
 * Drives a base station over UDP with small packets that start with an opcode byte and are built
 * in reversed byte order. Register reads and writes go through GetAddressVals and SetAddressVals.
 * They share the SendBytes buffer, the lazily created Udp_Client and RcvStream, which
 * ReceiveCallback fills for reads. When IsActive is false, both are served from EvalMem, an
 * in-memory list of 32-bit words, instead. ValueChanged packs the configuration entries into "AAAA
 * : VVVVVVVV" hex strings held in the Address entries, and Write later parses each of those
 * strings into one register write. Other methods apply netsh network settings, report this PC's
 * IPv4 address and MAC to the station, and start an external programming tool after writing it a
 * command script.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Net.Sockets;
using LorriMex;

using System.Net;
using System.Net.NetworkInformation;
using System.Diagnostics;
using System.Reflection;
using System.Text.RegularExpressions;

[System.Serializable]
[RAtt (ERAtt.Name,"Base Station",
       ERAtt.Description,"BRIRIRIX Communication Packet")]
public class Module_Briririx_BaseStation: RTab {
	#region Program FPGA

	[RAtt (ERAtt.Name,"Program FPGA",
	       ERAtt.Description,"Send program to FPGA")]
	public REntryMethod Method_Xilinx;
	/// <summary>
	/// Pairs each .bit file with its last-write ticks and takes the newest, writes a five-line
	/// command script that refers to it, then starts the external tool and blocks until it exits.
	/// </summary>
	public void Xilinx(){
		//Generate a batch file containing the programming commands
		//Find the most recent matching file in directory
		string[] files = RFile.GetFiles("C:\\Users\\dorritia\\Dropbox\\Ixrania\\BRIRIRIX\\design deliverables\\firmware\\","*.bit");
		
		// OrderByDescending on the tick count followed by FirstOrDefault yields the most recently
		// written bitstream.
		et<string,long>
			fileInfo = files.Select(f=>new et<string,long>(f,File.GetLastWriteTimeUtc(f).Ticks)).OrderByDescending(a=>a.time).FirstOrDefault();
		string		file		= fileInfo.name;
		// The log path is derived from the bitstream name, so "top.bit" gives "top_log.txt" beside
		// it.
		string		logfile 	= file.Replace(".bit","_log.txt");
		RTextStream tw 			= new RTextStream( "C:\\Users\\dorritia\\Documents\\Ixrania\\BRIRIRIX\\xilinx.cmd" );

		tw.WriteLine( "setMode -bscan" );
		tw.WriteLine( "setCable -p auto" );
		tw.WriteLine( "addDevice -p 2" + " -file " + file );
		tw.WriteLine( "setLog -file " + logfile );
		tw.WriteLine( "program -v -p 2" );

		tw.Truncate();
		tw.Close();
		
		//Launch Xilinx
		Process process = new Process ();
		process.StartInfo.FileName = "D:\\Xilinx\\13.1\\ISE_DS\\ISE\\bin\\nt64\\impact.exe";
		process.StartInfo.UseShellExecute = true ;
		process.StartInfo.CreateNoWindow = false ;
		process.Start ();
		// WaitForExit blocks the calling thread for as long as the tool stays open.
		process.WaitForExit () ;
		process.Dispose () ;
	}
	#endregion
	
	#region Open FPGA Help
	
	[RAtt (ERAtt.Name,"Help",
	       ERAtt.Description,"Open help file for programming FPGA")]
	public REntryMethod Method_OpenFpgaHelp;
	/// <summary>
	/// Opens the presentation through its shell file association and blocks until that process
	/// exits.
	/// </summary>
	public void OpenFpgaHelp(){
		Process process = new Process ();
		process.StartInfo.FileName = RFile.WorkPath + "Projects\\Evaluation board setup.pptx";
		process.StartInfo.UseShellExecute = true ;
		process.StartInfo.CreateNoWindow = false ;
		process.Start () ;
		process.WaitForExit () ;
		process.Dispose () ;
	}
	#endregion
	
	#region Active
	
	/// <summary>
	/// Gates all traffic: when false, the send methods skip the socket, Receive returns false, and
	/// register reads and writes use EvalMem instead.
	/// </summary>
	[RAtt (ERAtt.Name,"Active",
	       ERAtt.Description,"Set to true if Base Station is connected and active",
	       ERAtt.Val,false)]
	public REntryBool IsActive;
	#endregion
	
	#region IP Connection
	
	[RAtt (ERAtt.Name,"IP Link",
	       ERAtt.Description,"Ethernet Communication Connection",
	       ERAtt.EnumType,typeof(ERIPConnection),
	       ERAtt.Val,ERIPConnection.Wireless)]
	public REntryEnum IPConnection;
	#endregion
	#region UDP Client Send Delay
	
	/// <summary>
	/// Used by Sleep as the default pause after every send; a value of 0 disables the pause.
	/// </summary>
	[RAtt (ERAtt.Name,"Packet Delay",
	       ERAtt.Description,"Amount of time to pause between each packet",
	       ERAtt.Unit,"ms",
	       ERAtt.Format,"##0",
	       ERAtt.Val,100,
	       ERAtt.MinMax,0,200,
	       ERAtt.Slider
	      )]
	public REntryInt Udp_Client_Send_Delay;
	#endregion
	#region SetChipIP

	[RAtt (ERAtt.Name,"Setup",
	       ERAtt.Description,"Assign local area or wireless connection IP4 settings")]
	public REntryMethod Method_Setup;
	/// <summary>
	/// Nothing runs unless EvalAddr is a valid IPv4 address and EvalMacAddr is a valid MAC address.
	/// The Local branch gives the wired interface EvalAddr as a static address with a /24 mask,
	/// switches its DNS to DHCP and adds a static neighbor entry mapping EvalAddr to EvalMacAddr.
	/// The Wireless branch deletes any existing neighbor entry for EvalAddr before adding the new
	/// one, so the mapping carries the current MAC.
	/// </summary>
	public void Setup(){
		if(!IsValidIp((string)EvalAddr) || !IsValidMac((string)EvalMacAddr)){
			return;
		}
		if (IPConnection.v==(int)ERIPConnection.Local) {
			string netsh = "interface ip set address name=\"Local Area Connection\" static " + (string)EvalAddr + " 255.255.255.0";
			REthernet.SetIP(netsh);
			
			netsh = "interface ip set dns \"Local Area Connection\" dhcp";
			REthernet.SetIP(netsh);
			
			netsh = "interface ipv4 add neighbors \"Local Area Connection\" " + (string)EvalAddr + " " + (string)EvalMacAddr;
			REthernet.SetIP(netsh);
		} else if (IPConnection.v==(int)ERIPConnection.Wireless) {
			string netsh = "interface ipv4 delete neighbors \"Wireless Network Connection\" " + (string)EvalAddr;			//Delete Eval Addr
			REthernet.SetIP(netsh);
			
			netsh = "interface ipv4 add neighbors \"Wireless Network Connection\" " + (string)EvalAddr + " " + (string)EvalMacAddr;	//Add Eval Addr
			REthernet.SetIP(netsh);
		}
	}
	
	private static bool IsValidIp(string s){
		IPAddress ip;
		return s!=null && IPAddress.TryParse(s, out ip) && ip.AddressFamily==AddressFamily.InterNetwork;
	}
	
	private static bool IsValidMac(string s){
		// Needs exactly six two-digit hex groups; each separator is matched on its own, so
		// "00-0a-35-02-4B-6A" and "00:0a:35:02:4b:6a" both pass.
		return s!=null && Regex.IsMatch(s, "^[0-9A-Fa-f]{2}([-:][0-9A-Fa-f]{2}){5}$");
	}
	#endregion
	#region IpAddr

	[RAtt (ERAtt.Name,"IP Address",
	       ERAtt.Description,"This computer's IP Address, eg. 10.0.1.14",
	       ERAtt.Val,"10.0.1.14",
	       ERAtt.ReadOnly
	      )]
	public REntryString IpAddr;
	#endregion
	#region PcMacAddr
	
	[RAtt (ERAtt.Name,"PC MAC Addr",
	       ERAtt.Description,"MAC Address of PC, eg. 00-24-D7-03-C5-28",
	       ERAtt.Val,"00-24-D7-03-C5-28",
	       ERAtt.ReadOnly
	      )]
	public REntryString PcMacAddr;
	#endregion
	#region Port
	
	[RAtt (ERAtt.Description,"Port Number, eg. 58351",
	       ERAtt.Val,58351,
	       ERAtt.Unit,"int"
	      )]
	public REntryInt Port;
	#endregion
	#region SendMacAddr

	[RAtt (ERAtt.Name,"Send MAC Addr",
	       ERAtt.Description,"Send Pc Mac Address, Pc IP Addr, and Port to Base Station: SetAddressVals(0x00FC, PcMacAddr.v, LocalIP.v, Port.v)")]
	public REntryMethod Method_SendPcMacAddress;

	/// <summary>
	/// Fills IpAddr with the first IPv4 address of this host and PcMacAddr with the MAC of the
	/// first interface that is up and supports IPv4. Only when active does it then push both, with
	/// Port, to the station.
	/// </summary>
	public void SendPcMacAddress(){
		//set IP
		System.Net.IPAddress[] host = System.Net.Dns.GetHostAddresses( System.Net.Dns.GetHostName() );
		foreach( System.Net.IPAddress addr in host )
			if( addr.AddressFamily == AddressFamily.InterNetwork ) {
				IpAddr.v = addr.ToString() ;
				break ;
			}

		//set MAC
		NetworkInterface[] nifs = NetworkInterface.GetAllNetworkInterfaces() ;
		foreach( NetworkInterface nif in nifs )
			if( nif.OperationalStatus == OperationalStatus.Up && nif.Supports( NetworkInterfaceComponent.IPv4 ) ) {
				string mac = nif.GetPhysicalAddress().ToString() ;

				// Hyphens are inserted from the right so earlier indices stay valid:
				// "0024D703C528" becomes "00-24-D7-03-C5-28".
				for( int i = mac.Length - 2 ; i > 0 ; i -= 2 ) {
					mac = mac.Insert( i , "-" ) ;
				}
				PcMacAddr.v = mac;
				break ;
			}

		if(IsActive){
			// Sends four words starting at 0x00FC: the MAC string as two words (0x00000024,
			// 0xD703C528 for the example above), the dotted IP as one word, and Port as one. A
			// configure command for TR 0 follows.
			SetAddressVals(0x00FC, PcMacAddr.v, IpAddr.v, Port.v);
			SendConfigureSystemCommand(0);
		}
	}
	#endregion
	#region EvalAddr

	[RAtt (ERAtt.Name,"Eval Addr",
	       ERAtt.Description,"IP Address of Base Station, eg. 10.0.1.150 (Assigned by Base Station firmware)",
	       ERAtt.Val,"10.0.1.150")]
	public REntryString EvalAddr;
	[RAtt (ERAtt.Name,"Eval Port",
	       ERAtt.Description,"Port Number of Base Station, eg. 58351",
	       ERAtt.Val,58351)]
	public REntryInt EvalPort;
	[RAtt (ERAtt.Name,"Eval MAC Addr",
	       ERAtt.Description,"MAC Address of Base Station, eg. 00-0a-35-02-4B-6A (Set in Base Station hardware)",
	       ERAtt.Val,"00-0a-35-02-4B-6A")]
	public REntryString EvalMacAddr;
	#endregion
	#region SendTR_AddrRequest

	[RAtt (ERAtt.Name,"Set TR IDs",
	       ERAtt.Description,"Assign each TR to a unique ID address")]
	public REntryMethod Method_Set_TR_Addresses;
	/// <summary>
	/// Sends a 5-byte packet, opcode 4 followed by two zero 16-bit fields. No reply is read.
	/// </summary>
	public void Set_TR_Addresses(){
		if(IsActive){
			try{
				RReadWriteStream stream = new RReadWriteStream();
				stream.IsReverseBytes = true;
				stream += (byte)4;							//Add 1 byte
				stream += (ushort)0;						//Add 2 bytes
				stream += (ushort)0;						//Add 2 byte padding
				SendBytes = stream.Bytes;

				if(IsActive) {
					Udp_Client.Send(SendBytes, SendBytes.Length);
					Sleep();
				}
			}catch(Exception e){
			}
		}
	}
	#endregion
	
	#region Send & Receive Udp Packet
	
	/// <summary>
	/// A value of -1 stands for the configured Udp_Client_Send_Delay; after that substitution, a
	/// value of zero or below returns without sleeping.
	/// </summary>
	public void Sleep(int ms=-1){
		if(ms==-1){
			ms = Udp_Client_Send_Delay;
		}
		if(ms>0){
			System.Threading.Thread.Sleep(ms);
		}
	}
	
	/// <summary>
	/// Maps each byte to the char with the same code, so 0x41 becomes "A".
	/// </summary>
	private string GetTextString(byte[] byts){
		string s = string.Empty;
		foreach(byte b in byts){
			s += ((char)b).ToString();
		}
		return s;
	}
	
	/// <summary>
	/// Produces lowercase two-digit hex joined by colons, so {10, 255} becomes "0a:ff".
	/// </summary>
	private string GetHexString(byte[] byts){
		string s = string.Empty;
		foreach(byte b in byts){
			if(s!=string.Empty) s += ":";
			s += b.ToString("x2");
		}
		return s;
	}
	
	/// <summary>
	/// Simulated register file indexed by word address. It starts empty and SetMinCount pads it
	/// with zeros, so a word that was never written reads as 0.
	/// </summary>
	private List<int> EvalMem = new List<int>();
	
	/// <summary>
	/// Written by the receive callback thread and polled by Receive; volatile makes the polling
	/// loop see the write.
	/// </summary>
	public static volatile bool MessageReceived = false;
	/// <summary>
	/// Completes the pending receive and wraps the datagram in a new RcvStream with reversed byte
	/// order. The flag is set only after RcvStream is assigned, so the poller never reads the
	/// previous stream.
	/// </summary>
	public void ReceiveCallback(IAsyncResult ar)
	{
		UdpClient u = ((UdpState)(ar.AsyncState)).u;
		IPEndPoint e = ((UdpState)(ar.AsyncState)).e;
		
		Byte[] receiveBytes = u.EndReceive(ar, ref e);
		
		if(receiveBytes==null){
			RcvStream = new RReadWriteStream();
			RcvStream.IsReverseBytes = true;
		}else{
			RcvStream = new RReadWriteStream(receiveBytes);
			RcvStream.IsReverseBytes = true;
		}
			
		MessageReceived = true;
	}
	public RReadWriteStream RcvStream;
	/// <summary>
	/// Starts one asynchronous receive, then polls up to 1000 times with 1 ms sleeps, which is at
	/// least about a second. Returns whether a datagram arrived in that time.
	/// </summary>
	public bool Receive(){
		if(IsActive){
			// This endpoint is only the ref target passed to EndReceive, which overwrites it with
			// the sender's address.
			IPEndPoint e = new IPEndPoint(IPAddress.Any, Port) ;
			Module_Briririx_BaseStation.UdpState s 	= new Module_Briririx_BaseStation.UdpState();
			s.e = e;
			s.u = Udp_Client ;
			
			// The flag is cleared before BeginReceive so that a datagram from an earlier call does
			// not count as this reply.
			MessageReceived = false;
			Udp_Client.BeginReceive(new AsyncCallback(ReceiveCallback), s);

			for(int i=0;!MessageReceived && i<1000;i++){
				System.Threading.Thread.Sleep(1);
			}
			
			return MessageReceived;
		}
		return false;
	}
	#endregion
	#region Mezzanine Address Value

	[RAtt (ERAtt.Name,"Address",
	       ERAtt.Description,"Address on Base Station",
	       ERAtt.Val,100)]
	public REntryUInt MezzanineAddress;
	[RAtt (ERAtt.Name,"Value",
	       ERAtt.Description,"Value of Address on Base Station",
	       ERAtt.Val,3)]
	public REntryInt MezzanineAddressValue;
	[RAtt (ERAtt.Name,"Set Value",
	       ERAtt.Description,"Set Value at Address on Base Station")]
	public REntryMethod Method_SetMezzanineAddressValue;
	public void SetMezzanineAddressValue() {
		// Writes MezzanineAddressValue as a single 32-bit word, because an int value counts as one
		// word.
		SetAddressVals((ushort)MezzanineAddress.v, MezzanineAddressValue.v);
	}	

	[RAtt (ERAtt.Name,"Get Value",
	       ERAtt.Description,"Get Value at Address on Base Station")]
	public REntryMethod Method_GetMezzanineAddressValue;
	public void GetMezzanineAddressValue() {
		int i=0;
		// Requests three words (int, uint, uint) but uses only the first; i.GetType() is simply
		// typeof(int).
		object[] ret = GetAddressVals((ushort)MezzanineAddress.v,i.GetType(),typeof(uint),typeof(uint));
		// When no reply arrives, GetAddressVals returns an array of nulls, so the shown value is
		// cleared instead of keeping a stale number.
		if(ret!=null && ret.Length>0 && ret[0]!=null){
			MezzanineAddressValue.v = (int)ret[0];
		}else{
			MezzanineAddressValue.vStr = string.Empty;
		}
	}
	#endregion

	/// <summary>
	/// Holds the last outgoing packet; each send method overwrites it, and SetAddressVals reads it
	/// back to fill EvalMem when inactive.
	/// </summary>
	private byte[] SendBytes;
	/// <summary>
	/// Passed as AsyncState so ReceiveCallback can reach the client and the endpoint given to
	/// BeginReceive.
	/// </summary>
	private class UdpState{
		public UdpClient u;
		public IPEndPoint e;
	}
	
	/// <summary>
	/// Builds a read request: opcode 1, the address, then the byte count, which is words × 4.
	/// valTypes may be sample values or Type objects. The reply is read as an opcode byte, a 16-bit
	/// count and c ints, which are then converted in request order. A type not listed below leaves
	/// a null and consumes no word.
	/// </summary>
	public object[] GetAddressVals(ushort addr, params object[] valTypes){
		object[] vals = new object[valTypes.Length];
		try{
			RReadWriteStream stream;
			
			RReadWriteStream strm = new RReadWriteStream();
			strm.IsReverseBytes = true;
			stream = strm;
			stream += (byte)1;
			stream += addr;
			int c = GetInt32Length(valTypes);
			stream += (ushort)(c*4);
			
			SendBytes = stream.Bytes;
			if(IsActive){
				Udp_Client.Send(SendBytes, SendBytes.Length);
				Sleep();
				if(!Receive()){
					return vals;
				}
			}else{
				// Offline, the list is grown to cover addr through addr+c-1, and a reply is built
				// with the same layout a real one would have.
				SetMinCount(EvalMem,RMath.Max(EvalMem.Count,addr+c));
				RcvStream = new RReadWriteStream();
				RcvStream.IsReverseBytes = true;
				RcvStream += (byte)3;
				RcvStream += (ushort)c;
				for(int i=0;i<c;i++){
					RcvStream += EvalMem[addr+i];
				}
			}
			// Rewinds so that parsing starts at the opcode byte, whether the stream was just built
			// offline or came from the callback.
			RcvStream.Position = 0;
			
			byte opCode = (byte)RcvStream;
			ushort count = (ushort)RcvStream;
			List<int> ivals = new List<int>();

			for(int k=0;k<c;k++){
				ivals.Add((int)RcvStream);
			}
			
			int l=0;
			int m=0;
			foreach(object o in valTypes){
				if(o is string || o==typeof(string)){
					// A string request uses two words and formats six bytes: the low 16 bits of
					// the first word, then all of the second. Words 0x00000024 and 0xD703C528 give
					// "00:24:d7:03:c5:28".
					vals[m++] = 
								((ivals[l]>>8)&0xFF).ToString("x2") + ":" +
								((ivals[l])	&0xFF).ToString("x2") + ":" +
								((ivals[l+1]>>24)&0xFF).ToString("x2") + ":" +
								((ivals[l+1]>>16)&0xFF).ToString("x2") + ":" +
								((ivals[l+1]>>8)&0xFF).ToString("x2") + ":" +
								((ivals[l+1])	&0xFF).ToString("x2");
					l+=2;
				}else if(o is int || o==typeof(int)){vals[m++] = ivals[l++];
				}else if(o is uint || o==typeof(uint)){vals[m++] = (uint)ivals[l++];
				}else if(o is short || o==typeof(short)){vals[m++] = (short)ivals[l++];
				}else if(o is ushort || o==typeof(ushort)){vals[m++] = (ushort)ivals[l++];
				}else if(o is byte || o==typeof(byte)){vals[m++] = (byte)ivals[l++];
				}else if(o is char || o==typeof(char)){vals[m++] = (char)ivals[l++];
				}else if(o is long || o==typeof(long)){
					// A 64-bit request takes two words, with the first as the high 32 bits.
					vals[m++] = (((long)ivals[l])<<32)+ivals[l+1];
					l+=2;
				}else if(o is ulong || o==typeof(ulong)){vals[m++] = (((ulong)ivals[l])<<32)+((ulong)ivals[l+1]);
					l+=2;
				}
			}
		}catch(Exception e){
		}
		return vals;
	}
	
	public int GetInt32Length(params object[] vals){
		ushort l = 0;
		foreach(object o in vals){
			if(o is string){
				string s = (string)o;
				if(s.Contains(":")){l += (ushort)RMath.Ceil( RStringExtensions.Split(s, ":").Length / 4f );
				}else if(s.Contains(".")){l += (ushort)RMath.Ceil( RStringExtensions.Split(s, ".").Length / 4f );
				}else if(s.Contains("-")){l += (ushort)RMath.Ceil( RStringExtensions.Split(s, "-").Length / 4f );
				}
			}else if(o is Int64 || o is UInt64){
				l+=2;
			}else{
				l++;
			}
		}
		return l;
	}
	
	int debugI = 0;
	/// <summary>
	/// Each call writes its text to a new numbered file, "Debug 00.txt", "Debug 01.txt" and so on;
	/// the counter belongs to this instance.
	/// </summary>
	private void Debug(string s){
		RWriteStream stream = new RWriteStream(RFile.WorkPath + "Debug " + (debugI++).ToString("00") + ".txt");
		stream += s;
		stream.Close();
	}

	public void SetAddressVals(ushort addr, params object[] sendVals){
		try{
			RWriteStream stream = new RWriteStream();
			stream.IsReverseBytes = true;
			stream += (byte)2;
			stream += addr;
			int c = GetInt32Length(sendVals);
			stream += (ushort)(c*4);
			foreach(object u in sendVals){
				object v = u;
				if(v is string){
					string t = (string)v;
					if(t.Contains(":")){
						string[] h = RStringExtensions.Split(t, ":");
						ulong n=0;
						for(int i=0;i<h.Length;i++){
							n = (n<<8) + byte.Parse(h[i], System.Globalization.NumberStyles.HexNumber);
						}
						v = n;
					}else if(t.Contains("-")){
						string[] h = RStringExtensions.Split(t, "-");
						ulong n=0;
						for(int i=0;i<h.Length;i++){
							n = (n<<8) + byte.Parse(h[i], System.Globalization.NumberStyles.HexNumber);
						}
						v = n;
					}else if(t.Contains(".")){
						string[] h = RStringExtensions.Split(t, ".");
						uint n=0;
						for(int i=0;i<h.Length;i++){
							n = (n<<8) + byte.Parse(h[i], System.Globalization.NumberStyles.Integer);
						}
						v = n;
					}
				}
				if(v is int){				stream += (int)v;
				}else if(v is uint){		stream += (uint)v;
				}else if(v is short){		stream += (int)(short)v;
				}else if(v is ushort){		stream += (uint)(ushort)v;
				}else if(v is byte){		stream += (uint)(byte)v;
				}else if(v is char){		stream += (int)(char)v;
				}else if(v is Int64){		stream += (int)(((Int64)v)>>32); stream += (int)(((Int64)v)&((1L<<32)-1));
				}else if(v is UInt64){		stream += (uint)(((UInt64)v)>>32); stream += (uint)(((UInt64)v)&((1ul<<32)-1));
				}
			}
			SendBytes = stream.Bytes;
			if(IsActive){
				Udp_Client.Send(SendBytes, SendBytes.Length);
				Sleep();
			}else{
				// Offline, the 5-byte header (opcode, address, length) is skipped. Each following
				// 4-byte group is stored as one word with its first byte as the most significant,
				// at addr plus the group index.
				SetMinCount(EvalMem,(int)addr + (SendBytes.Length-5)/4);
				for(int j=0;j<SendBytes.Length-5;j+=4){
					EvalMem[addr+j/4] 
					= (SendBytes[j+5]<<24) + (SendBytes[j+5+1]<<16)
					+ (SendBytes[j+5+2]<<8) + SendBytes[j+5+3];
				}
			}
		}catch(Exception e){
			UnityEngine.Debug.Log(e.ToString());
		}
	}
	/// <summary>
	/// Pads with zeros up to n entries and never shrinks, so an n at or below Count does nothing.
	/// </summary>
	private void SetMinCount(List<int> EvalMem, int n){
		for(int i=EvalMem.Count;i<n;i++){
			EvalMem.Add(0);
		}
	}
	
	/// <summary>
	/// Sends a 5-byte packet: opcode 3, the TR ID cut to one byte (0x105 sends 0x05), a zero byte,
	/// then two zero padding bytes.
	/// </summary>
	public void SendConfigureSystemCommand(uint TR_ID){
		try{
			RReadWriteStream stream = new RReadWriteStream();
			stream.IsReverseBytes = true;
			stream += (byte)3;				//Add 1 byte	//Make sure endian is reverse
			stream += (byte)TR_ID;			//Add 1 byte
			stream += (byte)0;				//Add 1 byte
			stream += (ushort)0;			//Add 2 bytes padding
			SendBytes = stream.Bytes;

			if(IsActive) {
				Udp_Client.Send(SendBytes, SendBytes.Length);
				Sleep();
			}
		}catch(Exception e){
		}
	}
	
	/// <summary>
	/// Closes and forgets the client, so the next Udp_Client access builds a new one from the
	/// current Port, EvalAddr and EvalPort.
	/// </summary>
	public void ResetUdp(){
		if(_Udp_Client!=null){
			_Udp_Client.Close();
			_Udp_Client = null;
		}
	}
	
	private UdpClient _Udp_Client;
	/// <summary>
	/// Binds the local socket to Port and connects it to EvalAddr:EvalPort. If that connect throws,
	/// for example when EvalAddr does not parse, the error goes to the console and the unconnected
	/// client is still kept.
	/// </summary>
	private UdpClient Udp_Client{
		get{
			if(_Udp_Client==null){
				// The client is made only once. After a change to Port, EvalAddr or EvalPort,
				// ResetUdp must be called so they take effect.
				_Udp_Client = new UdpClient( Port ) ;
				
				try{
					_Udp_Client.Connect( new IPEndPoint( IPAddress.Parse( (string)EvalAddr ) , EvalPort ) ) ;
				}catch( Exception e ){
					System.Console.WriteLine( e.ToString() ) ;
				}
			}

			return _Udp_Client;
		}
	}
	
	#region Default Values
	
	[RAtt (ERAtt.Name,"Default Values",
	       ERAtt.Description,"Set values to default settings")]
	public REntryMethod Method_DefaultVals;
	
	/// <summary>
	/// Resets every entry field to its default, then calls ValueChanged with save set, which
	/// rebuilds the Address strings from the restored values.
	/// </summary>
	public void DefaultVals(){
		foreach(FieldInfo fi in EntryFields) {
			REntry entry = fi.GetValue(this) as REntry;
			entry.SetToDefaultValue();
		}
		ValueChanged(null,null,true);
	}
	
	#endregion
	#region Base Configuration Registers

	/// <summary>
	/// The eighteen boolean entries from here through Trigger25_31_TestpointShutdown are packed one
	/// bit each into Address0001, in the order ValueChanged passes them, with RegulatorPowerEnable
	/// as bit 0.
	/// </summary>
	[RAtt (ERAtt.Name,"Regulator Power Enable",ERAtt.Val,true)]
	public REntryBool RegulatorPowerEnable;
	[RAtt (ERAtt.Name,"Oscillator Enable",ERAtt.Val,true)]
	public REntryBool OscillatorEnable;
	[RAtt (ERAtt.Name,"Oscillator Source Select",ERAtt.Val,false)]
	public REntryBool OscillatorSourceSelect;
	
	[RAtt (ERAtt.Name,"Clock Tree B Enable",ERAtt.Val,true)]
	public REntryBool ClockTreeBEnable;
	[RAtt (ERAtt.Name,"Clock 0 - 7 Shutdown",ERAtt.Val,false)]
	public REntryBool Clock0_7Shutdown;
	[RAtt (ERAtt.Name,"Clock 8 - 11 + Testpoint Shutdown",ERAtt.Val,false)]
	public REntryBool Clock8_11_TestpointShutdown;
	[RAtt (ERAtt.Name,"Clock Tree C Enable",ERAtt.Val,true)]
	public REntryBool ClockTreeCEnable;
	[RAtt (ERAtt.Name,"Clock 12 - 19 Shutdown",ERAtt.Val,false)]
	public REntryBool Clock12_19Shutdown;
	[RAtt (ERAtt.Name,"Clock 19 - 23 + Testpoint Shutdown",ERAtt.Val,false)]
	public REntryBool Clock19_23_TestpointShutdown;
	[RAtt (ERAtt.Name,"Clock Tree D Enable",ERAtt.Val,true)]
	public REntryBool ClockTreeDEnable;
	[RAtt (ERAtt.Name,"Clock 24 - 31 Shutdown",ERAtt.Val,false)]
	public REntryBool Clock24_31Shutdown;
	[RAtt (ERAtt.Name,"Clock REF CLK + Testpoint Shutdown",ERAtt.Val,false)]
	public REntryBool ClockREFCLK_TestpointShutdown;

	[RAtt (ERAtt.Name,"Trigger Tree B Enable",
	       ERAtt.Description,"Triggers System",
	       ERAtt.Val,true)]
	public REntryBool TriggerTreeBEnable;
	[RAtt (ERAtt.Name,"Trigger 0 - 7 Shutdown",ERAtt.Val,false)]
	public REntryBool Trigger0_7Shutdown;
	[RAtt (ERAtt.Name,"Trigger 8 - 16 / Testpoint Shutdown",ERAtt.Val,false)]
	public REntryBool Trigger8_16_TestpointShutdown;

	[RAtt (ERAtt.Name,"Trigger Tree C Enable",
	       ERAtt.Description,"Triggers System",
	       ERAtt.Val,true)]
	public REntryBool TriggerTreeCEnable;
	[RAtt (ERAtt.Name,"Trigger 17 - 24 Shutdown",ERAtt.Val,false)]
	public REntryBool Trigger17_24Shutdown;
	[RAtt (ERAtt.Name,"Trigger 25 - 31 / Testpoint Shutdown",ERAtt.Val,false)]
	public REntryBool Trigger25_31_TestpointShutdown;

	/// <summary>
	/// The field name after "Address" is the hex register address. With the defaults, bits 0, 1, 3,
	/// 6, 9, 12 and 15 are set, giving "0001 : 0000924B".
	/// </summary>
	[RAtt (ERAtt.Name,"Address : Value",
	       ERAtt.Description,"Address with corresponding value",
	       ERAtt.Unit,"Hex",
	       ERAtt.ReadOnly
	      )]
	public REntryString Address0001;
	[RAtt (ERAtt.Name,"Pulse Repetition Interval",
	       ERAtt.Description,"Pulse Repetition Interval, in clock cycles @ 10 MHz, 4095 (0xFFF)",
	       ERAtt.Val,	4095)]	//0xFFF
	public REntryUInt PulseRepetitionInterval;
	[RAtt (ERAtt.Name,"Address : Value",
	       ERAtt.Description,"Address with corresponding value",
	       ERAtt.Unit,"Hex",
	       ERAtt.ReadOnly
	      )]
	public REntryString Address0002;
	[RAtt (ERAtt.Name,"TriggerEnable",
	       ERAtt.Val,false)]
	public REntryBool TriggerEnable;
	[RAtt (ERAtt.Name,"Address : Value",
	       ERAtt.Description,"Address with corresponding value",
	       ERAtt.Unit,"Hex",
	       ERAtt.ReadOnly
	      )]
	public REntryString Address0003;

	#endregion
	#region Write Base Configuration Registers

	[RAtt (ERAtt.Name,"Write",
	       ERAtt.Description,"Write data to Base Station")]
	public REntryMethod Method_Write;
	#endregion
	#region Set Configuration

	[RAtt (ERAtt.Name,"Set Configuration",
	       ERAtt.Description,"Send Configure-System command")]
	public REntryMethod Method_SetConfiguration;
	/// <summary>
	/// Sends the configure command for TR 0 only, and only when IsActive is set.
	/// </summary>
	public void SetConfiguration(){
		if(IsActive){
			SendConfigureSystemCommand(0);
		}
	}
	#endregion
	#region Read Packet

	[RAtt (ERAtt.Name,"Read Packet",
	       ERAtt.Description,"Read UDP Packet from TR")]
	public REntryMethod Method_ReadPacket;
	#endregion
	#region ValueChanged

	/// <summary>
	/// Casts ParentTab, so this and the two properties below it depend on the parent tab being a
	/// Module_Briririx.
	/// </summary>
	public Module_Briririx Briririx { get{ return ParentTab as Module_Briririx; } }
	public Module_Briririx_TapeMeasure TapeMeasure { get{ return Briririx.TapeMeasure; } }
	public Module_Briririx_TR_Registers TR_Registers { get{ return Briririx.TR_Registers; } }
	/// <summary>
	/// Mirrors IsActive to TapeMeasure only when that entry is the one that changed. All three
	/// Address strings are rebuilt on every call, before the base handler runs.
	/// </summary>
	public override void ValueChanged(REntry entry=null, object prevVal=null, bool save=false) {
		
		if(entry==IsActive){
			TapeMeasure.IsActive.v = IsActive;
		}

		SetAddressString(Address0001,
		                 RegulatorPowerEnable,
		                 OscillatorEnable,
		                 OscillatorSourceSelect,
		                 
		                 ClockTreeBEnable,
		                 
		                 Clock0_7Shutdown,
		                 
		                 Clock8_11_TestpointShutdown,
		                 
		                 ClockTreeCEnable,
		                 
		                 Clock12_19Shutdown,
		                 
		                 Clock19_23_TestpointShutdown,
		                 
		                 ClockTreeDEnable,
		                 
		                 Clock24_31Shutdown,
		                 
		                 ClockREFCLK_TestpointShutdown,
		                 
		                 TriggerTreeBEnable,
		                 
		                 Trigger0_7Shutdown,
		                 
		                 Trigger8_16_TestpointShutdown,
		                 
		                 TriggerTreeCEnable,
		                 
		                 Trigger17_24Shutdown,
		                 
		                 Trigger25_31_TestpointShutdown);
		
		SetAddressString(Address0002,
		                 PulseRepetitionInterval);
		
		SetAddressString(Address0003,
		                 TriggerEnable);
		
		base.ValueChanged(entry,prevVal,save);
	}
	
	/// <summary>
	/// Uses TR ID 0, so the address text keeps its plain field-name form.
	/// </summary>
	private void  SetAddressString(REntryString address, params object[] vals){
		SetAddressString(0,address,vals);
	}
	
	public static void SetAddressString(uint TR_ID, REntryString address, params object[] vals){
		// Finds the field that holds this exact entry by reference among the parent tab's entry
		// fields, and returns silently if there is none.
		FieldInfo fi = address.parentTab.EntryFields.FirstOrDefault(a=>a.GetValue(address.parentTab)==address);
		if(fi==null){return;}
		string addr = fi.Name.After("Address");
		SetAddressString(TR_ID,addr,address,vals);
	}
	
	public static void SetAddressString(uint TR_ID, string s, REntryString address, params object[] vals){
		FieldInfo fi = address.parentTab.EntryFields.FirstOrDefault(a=>a.GetValue(address.parentTab)==address);
		
		if(fi==null){return;}
		
		// The hex address gets the TR ID shifted into bits 8 and up, so TR 2 and "0001" give
		// "0201".
		uint val = uint.Parse(s,System.Globalization.NumberStyles.HexNumber);
		val += TR_ID<<8;
		
		// A single numeric or boolean entry is formatted directly; multiple items go through
		// ToUInt. An empty list leaves the text unchanged.
		if(vals.Length == 1){
			object o = vals[0];
			if(o is REntryInt){
				REntryInt iv = o as REntryInt;
				address.v = val.ToString("X4") + " : " + LorriMexExtensions.ToUInt(iv.v).ToString("X8");
			}else if(o is REntryUInt){
				REntryUInt iv = o as REntryUInt;
				address.v = val.ToString("X4") + " : " + LorriMexExtensions.ToUInt(iv.v).ToString("X8");
			}else if(o is REntryBool){
				REntryBool iv = o as REntryBool;
				address.v = val.ToString("X4") + " : " + LorriMexExtensions.ToUInt(iv.v).ToString("X8");
			}else{
				address.v = val.ToString("X4") + " : " + ToUInt(vals).ToString("X8");
			}
		}else if(vals.Length > 1){
			address.v = val.ToString("X4") + " : " + ToUInt(vals).ToString("X8");
		}
	}
	
	/// <summary>
	/// Packs items into one 32-bit value from bit 0 upward. A bool uses one bit. A byte or ushort
	/// first moves the position up to the next 8- or 16-bit boundary. A Type marker is paired with
	/// the entry that follows it. For example, true, false, (byte)0x12 gives bits 0-1 = 01, then
	/// the byte at bit 8, which is 0x1201.
	/// </summary>
	private static uint ToUInt(params object[] items){
		uint val = 0;
		int pos = 0;
		for(int i=0;i<items.Length;i++){
			if(items[i] is REntryBool){
				REntryBool b = (REntryBool)items[i];
				val |= (uint)((b.v?1:0) << (pos&31));
				pos += 1;
			}else if(items[i] is bool){
				bool b = (bool)items[i];
				val |= (uint)((b?1:0) << (pos&31));
				pos += 1;
			}else if(items[i] is byte){
				byte b = (byte)items[i];
				// Any position past 24 wraps back to bit 0, so a byte placed there is ORed into
				// the lowest bits.
				pos = (pos==0)?0:(pos<=8)?8:(pos<=16)?16:(pos<=24)?24:0;
				val |= (uint)(b << (pos&31));
				pos += 8;
			}else if(items[i] is ushort){
				ushort b = (ushort)items[i];
				pos = (pos==0)?0:(pos<=16)?16:0;
				val |= (uint)(b << (pos&31));
				pos += 16;
			}else if(items[i] is Type){
				Type t = (Type)items[i];
				if(t == typeof(byte)){
					pos = (pos==0)?0:(pos<=8)?8:(pos<=16)?16:(pos<=24)?24:0;
					// Skips past the Type marker so the entry after it is the one consumed.
					i++;
					if(items[i] is REntryString){
						REntryString s = (REntryString)items[i];
						if(s.v.IsNotEmpty()){
							val |= (uint)((byte.Parse(s.v,System.Globalization.NumberStyles.HexNumber)) << (pos&31));
						}
						pos+=8;
					}
				}else if(t == typeof(ushort)){
					pos = (pos==0)?0:(pos<=16)?16:0;
					i++;
					if(items[i] is REntryString){
						REntryString s = (REntryString)items[i];
						if(s.v.IsNotEmpty()){
							val |= (uint)((ushort.Parse(s.v,System.Globalization.NumberStyles.HexNumber)) << (pos&31));
							// The plain description is saved the first time, then shown with the
							// running packed value appended in decimal.
							if(s.OriginalDescription.IsEmpty()){s.OriginalDescription = s.Description;}
							if(s.OriginalDescription.IsNotEmpty()){s.Description = s.OriginalDescription + " = " + val;}
						}
						pos+=16;
					}else if(items[i] is REntryInt){
						REntryInt s = (REntryInt)items[i];
						val |= (uint)(s.v << pos);
						pos+=16;
					}else if(items[i] is REntryUInt){
						REntryUInt s = (REntryUInt)items[i];
						val |= (uint)(s.v << (pos&31));
						pos+=16;
					}
				}else if(t == typeof(uint)){
					// A uint marker always starts again at bit 0, because it fills the whole word.
					pos = 0;
					i++;
					if(items[i] is REntryString){
						REntryString s = (REntryString)items[i];
						if(s.v.IsNotEmpty()){
							val |= (uint.Parse(s.v,System.Globalization.NumberStyles.HexNumber)) << (pos&31);
							if(s.OriginalDescription.IsEmpty()){s.OriginalDescription = s.Description;}
							if(s.OriginalDescription.IsNotEmpty()){s.Description = s.OriginalDescription + " = " + val;}
						}
						pos+=32;
					}else if(items[i] is REntryInt){
						REntryInt s = (REntryInt)items[i];
						val |= (uint)(s.v << pos);
						pos+=32;
					}else if(items[i] is REntryUInt){
						REntryUInt s = (REntryUInt)items[i];
						val |= s.v << (pos&31);
						pos+=32;
					}
				}
			}
		}
		return val;
	}

	/// <summary>
	/// Each entry field whose name starts with "Address" is split at ':' into a hex address and a
	/// hex value, then sent as one word. For example, "0001 : 0000924B" calls SetAddressVals(1,
	/// 0x924B). When inactive, it only logs and leaves EvalMem untouched.
	/// </summary>
	public void Write(){

		foreach(FieldInfo fi in EntryFields) {
			if(fi.Name.StartsWith("Address")){
				string s = ((REntryString)fi.GetValue(this)).v;
				if(s.IsNotEmpty()){
					string[] ss = RStringExtensions.Split(s, ":");
					string addr = ss[0].Trim();
					string val = ss[1].Trim();
					ushort addr_o = ushort.Parse(addr,System.Globalization.NumberStyles.HexNumber);
					uint val_o = uint.Parse(val,System.Globalization.NumberStyles.HexNumber);
					
					if(IsActive){
						SetAddressVals(addr_o,val_o);
					}else{
						UnityEngine.Debug.Log(s + " => " + addr_o + " : " + val_o);
					}
				}
			}
		}
	}
	#endregion

	#region READ PACKET
	
	/// <summary>
	/// Parses one received datagram. Only opcode 0x0A with the expected 32-bit ID and 16-bit marker
	/// goes on to sample decoding.
	/// </summary>
	public void ReadPacket(){
		if(IsActive && Receive()){

			byte OpCode = (byte)RcvStream;
			
			if(OpCode==0x0A){
				ushort SequenceNumber = (ushort)RcvStream;
				ushort DataLength = (ushort)RcvStream;
				ushort count = DataLength;
				// The 34 bytes of DataLength that are not samples are the 4+1+25+2 bytes read
				// before the samples plus the 2-byte footer, so a DataLength of 234 gives 100
				// samples.
				int Samples_Per_Packet = (count-34)/2;
				
				uint Author_ID = (uint)RcvStream;
				
				if(Author_ID==0x1ACFFC1D){
					byte TR_ID = (byte)RcvStream;
					// Moves past 25 header bytes that are not decoded here.
					RcvStream.Position += 25;
					ushort Data_Offset = (ushort)RcvStream;
					if(Data_Offset==0xAA55){
						short average = 0x3FFF;
						short[] buffer = new short[Samples_Per_Packet];
						for(int i=0;i<Samples_Per_Packet;i++){
							ushort val = (ushort)RcvStream;
							// Each sample is taken relative to 0x3FFF (16383), so a raw 16400
							// becomes a delta of 17.
							short delta = (short)(val-average);
							buffer[i] = delta;
						}
						ushort FooterByte = (ushort)RcvStream;
						if(FooterByte==0xCAFE){
							
						}
					}
				}
			}
		}
	}
	#endregion
}
