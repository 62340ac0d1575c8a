/*
 * Builds and parses request frames for a bus-coupler device, one job class per protocol. Callers
 * fill SendData through the w* helpers. CreateSendData puts a protocol header in front of those
 * bytes in the internal data buffer. GetReceivedData later reads a length field at offset 4 of
 * data, copies the payload into ReceiveData and sets Status to StatFertig. Errors are returned as
 * Exception objects, and a NoError instance means success. PQM_Buskoppler runs one EMIS job
 * through PQM_Com and splits its reply into fixed 63-byte BuskopplerInfo records.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using TalriTra;

namespace CalsaVo
{
	public abstract class Auftrag
	{
		/// <summary>
		/// Caller-supplied payload; CreateSendData copies it behind the protocol header in data, so
		/// it must be filled before that call.
		/// </summary>
		public Byte[] SendData = new Byte[0];
		public Byte[] ReceiveData = new Byte[0];
		/// <summary>
		/// Shared buffer for both directions: CreateSendData leaves the framed request here, and
		/// GetReceivedData parses whatever reply bytes it holds at that point.
		/// </summary>
		internal Byte[] data = new Byte[0];


		public object Sync = new Object();

		ushort anzahlToReadWrite = 0;
		/// <summary>
		/// Setting the count also resizes ReceiveData to that many bytes, keeping existing bytes up
		/// to the new length; e.g. 56 gives a 56-byte ReceiveData, 0 gives an empty one.
		/// </summary>
		public ushort AnzahlToReadWrite
		{
			get
			{
				return anzahlToReadWrite;
			}
			set
			{
				anzahlToReadWrite = value;

				Array.Resize(ref ReceiveData, (int)AnzahlToReadWrite);
			}
		}

		public eStatus Status { get; set; } = eStatus.StatNochNichtGesendet;		
		/// <summary>
		/// Negative statuses are treated as failures, so a job counts as ready either when finished
		/// or when it has failed, letting wait loops end in both cases.
		/// </summary>
		public bool IsReady { get { return Status == eStatus.StatFertig || Status < 0; } }
		public bool isFailed { get { return Status < 0; } }
		public ushort Handle { get; set; } = 0;

		internal abstract Exception CreateSendData();
		internal abstract void GetReceivedData();

		public eProtokoll Protokoll { get; set; } = eProtokoll.NONE;
		public Byte Buskoppler { get; set; } = 0;
		public eRW RW { get; set; } = eRW.Read;

		System.TimeSpan timeout = new TimeSpan(0, 0, 60);
		public TimeSpan Timeout
		{
			get
			{
				return timeout;
			}

			set
			{
				timeout = value;
			}
		}
		public DateTime Timestamp_send { get; set; }
		/// <summary>
		/// Only a job in StatInArbeit can time out, and only when Timestamp_send plus Timeout lies
		/// in the past, so Timestamp_send has to be set when the job is sent.
		/// </summary>
		public bool IsTimedOut
		{
			get
			{
				if (Status == eStatus.StatInArbeit)
					return DateTime.Now > Timestamp_send.Add(timeout);
				else
					return false;
			}
		}

		public object Obj = null;
		
		/// <summary>
		/// Setting AnzahlToReadWrite to 0 here runs the setter, which already empties ReceiveData.
		/// </summary>
		public Auftrag()
		{
			AnzahlToReadWrite = 0;
			ReceiveData = new Byte[0];
			
			Protokoll = eProtokoll.NONE;			
			RW = eRW.Read;
			Handle = 0;
			Protokoll = eProtokoll.NONE;
			Obj = null;
		}

		public Auftrag(eProtokoll Protokoll) : this()
		{
			this.Protokoll = Protokoll;
		}

		#region Data types
		public Byte[] rBytes(int offset, int count, bool swap) { return GarnenoData.getBytes(ReceiveData, offset, count, swap); }
		public void wBytes(Byte[] b, int offset, bool swap) { GarnenoData.wBytes(ref SendData, b, offset, swap); }

		/// <summary>
		/// Indexes ReceiveData directly, so an offset at or past its length throws
		/// IndexOutOfRangeException.
		/// </summary>
		public Byte rByte(ushort offset) { return ReceiveData[offset]; }
		public void wByte(Byte w, ushort offset) { lock (Sync) { GarnenoData.wByte(ref SendData, w, offset); } }

		public ushort rUInt16(ushort offset) { lock (Sync) { return GarnenoData.rUInt16(ReceiveData, offset); } }
		public void wUInt16(ushort w, ushort offset) { lock (Sync) { GarnenoData.wUInt16(ref SendData, w, offset); } }

		public uint rUInt32(ushort offset) { lock (Sync) { return GarnenoData.rUInt32(ReceiveData, offset); } }
		public void wUInt32(uint w, ushort offset) { lock (Sync) { GarnenoData.wUInt32(ref SendData, w, offset); } }

		public float rSingle(ushort Offset) { lock (Sync) { return GarnenoData.rSingle(ReceiveData, Offset); } }
		public void wSingle(float w, ushort offset) { lock (Sync) { GarnenoData.wSingle(ref SendData, w, offset); } }

		public double rDouble(ushort Offset) { lock (Sync) { return GarnenoData.rDouble(ReceiveData, Offset); } }
		public void wDouble(double w, ushort Offset) { lock (Sync) { GarnenoData.wDouble(ref SendData, w, Offset); } }

		public string rString(ushort Offset, ushort count, bool convert) { return GarnenoData.rString(ReceiveData, Offset, count, convert); }
		public string rString(ushort Offset, ushort count) { return rString(Offset, count, true); }
		/// <summary>
		/// Reads the whole expected reply, from offset 0 for AnzahlToReadWrite bytes, with convert
		/// set to true.
		/// </summary>
		public string rString() { return rString(0, AnzahlToReadWrite); }
		public string rString(bool convert) { return rString(0, AnzahlToReadWrite, convert); }
		public void wString(string s, ushort Offset, int Anzahl, bool convert) { lock (Sync) { GarnenoData.wString(ref SendData, s, Offset, Anzahl, convert); } }
		/// <summary>
		/// These overloads default the count to s.Length and convert to true, so a null string
		/// fails on s.Length before GarnenoData is reached.
		/// </summary>
		public void wString(string s, ushort Offset, bool convert) { wString(s, Offset, s.Length, convert); }
		public void wString(string s, ushort Offset, int Anzahl) { wString(s, Offset, Anzahl, true); }
		public void wString(string s, ushort Offset) { wString(s, Offset, s.Length, true); }

		
		#endregion
		public override string ToString() { return String.Format("Auftrag {0}", Handle); }
	}

	public class Auftrag_Raw : Auftrag
	{
		public Auftrag_Raw() : base() { }
		public Auftrag_Raw(eProtokoll Protokoll, Byte Buskoppler) : this()
		{
			this.Protokoll = Protokoll;
			this.Buskoppler = Buskoppler;
		}

		internal override Exception CreateSendData()
		{
			try
			{
				// The frame is the coupler byte followed by SendData; e.g. Buskoppler 3 and
				// SendData {10, 20} give data {3, 10, 20}.
				data = new Byte[1] { Buskoppler };

				Array.Resize(ref data, data.Length + SendData.Length);
				SendData.CopyTo(data, 1);

				return new NoError();
			}
			catch (Exception ex)
			{
				// Exceptions are returned rather than thrown, so the caller has to check for
				// NoError.
				return ex;
			}
		}

		internal override void GetReceivedData()
		{
			// The reply payload starts at byte 7: four leading bytes, a two-byte length at offset
			// 4, then one coupler byte.
			int offset = 4 + 2 + 1;
			if (data.Length < offset)
				throw new NotEnoughDataException("Received data is shorter than the header.");

			// The length field counts the coupler byte. For example, a field value of 11 gives
			// size 10, copied from data[7..16], which needs at least 17 bytes in data.
			int size = GarnenoData.rUInt16(data, 4) - 1; // -1 da die Buskopplernummer nicht mehr dabei ist
			if (size < 0 || size > data.Length - offset)
				throw new NotEnoughDataException("Received data does not match the length field.");

			Array.Resize(ref ReceiveData, size);
			Array.Copy(data, offset, ReceiveData, 0, size);

			Status = eStatus.StatFertig;
		}
		public override string ToString() { return String.Format(@"Auftrag_Raw {0}", Handle); }
	}

	public class Auftrag_PNET : Auftrag
	{
		public Byte BusAdr { get; set; } = 0;
		public ushort SwNo { get; set; } = 0;
		public ushort Offset { get; set; } = 0;
				
		public Auftrag_PNET() : base()
		{
			Protokoll = eProtokoll.PNET_Anfrage;
			Buskoppler = 0;
			BusAdr = 0;
			SwNo = 0;
			Offset = 0;
			// By default the job reads 56 bytes; the constructors below take the count as a Byte,
			// so at most 255.
			AnzahlToReadWrite = 56;
			Array.Resize(ref ReceiveData, AnzahlToReadWrite);
			RW = eRW.Read;
		}
		public Auftrag_PNET(eProtokoll protokoll) : this()
		{
			Protokoll = protokoll;
		}


		public Auftrag_PNET(Byte busadr, ushort swno, ushort offset, Byte anzahltoreadwrite, eRW rw) : this(eProtokoll.PNET_Anfrage)
		{
			BusAdr = busadr;
			SwNo = swno;
			Offset = offset;
			AnzahlToReadWrite = anzahltoreadwrite;
			Array.Resize(ref ReceiveData, AnzahlToReadWrite);
			RW = rw;
		}

		public Auftrag_PNET(Byte busadr, ushort swno, ushort offset, Byte anzahltoreadwrite, eRW rw, object obj) : this(busadr, swno, offset, anzahltoreadwrite, rw)
		{
			Obj = obj;
		}

		public Auftrag_PNET(eProtokoll protokoll, Byte busadr, ushort swno, ushort offset, Byte anzahltoreadwrite, eRW rw, object obj) : this(busadr, swno, offset, anzahltoreadwrite, rw, obj)
		{
			Protokoll = protokoll;
		}

		public Auftrag_PNET(Byte buskoppler, Byte busadr, ushort swno, ushort offset, Byte anzahltoreadwrite, eRW rw) : this(busadr, swno, offset, anzahltoreadwrite, rw)
		{
			Buskoppler = buskoppler;
		}

		public Auftrag_PNET(Byte buskoppler, Byte busadr, ushort swno, ushort offset, Byte anzahltoreadwrite, eRW rw, object obj) : this(buskoppler, busadr, swno, offset, anzahltoreadwrite, rw)
		{
			Obj = obj;
		}

		public Auftrag_PNET(eProtokoll protokoll, Byte buskoppler, Byte busadr, ushort swno, ushort offset, Byte anzahltoreadwrite, eRW rw, object obj) : this(buskoppler, busadr, swno, offset, anzahltoreadwrite, rw, obj)
		{
			Protokoll = protokoll;
		}
		
		internal override Exception CreateSendData()
		{
			try
			{
				if (RW == eRW.Read)
				{
					// For reads, SendData is replaced by the requested count as two bytes. On
					// little-endian hosts the high byte comes first, e.g. 56 becomes {0, 56}.
					SendData = new Byte[2] { BitConverter.GetBytes(AnzahlToReadWrite)[1], BitConverter.GetBytes(AnzahlToReadWrite)[0] };
				}


				// Seven-byte header: coupler, bus address, RW as a byte, then SwNo and Offset,
				// each high byte first on little-endian hosts; SendData follows at index 7.
				data = new Byte[7] {	Buskoppler,
										BusAdr,
										(Byte)RW,
										BitConverter.GetBytes(SwNo)[1],
										BitConverter.GetBytes(SwNo)[0],
										BitConverter.GetBytes(Offset)[1],
										BitConverter.GetBytes(Offset)[0]
										};

				Array.Resize(ref data, data.Length + SendData.Length);
				SendData.CopyTo(data, 7);

				return new NoError();
			}
			catch (Exception ex)
			{
				return ex;
			}
		}

		internal override void GetReceivedData()
		{
			// Same layout as the raw reply: the length field includes the coupler byte, and the
			// payload starts at 7.
			int size = GarnenoData.rUInt16(data, 4) - 1; // -1 da die Buskopplernummer nicht mehr dabei ist
			int offset = 4 + 2 + 1;
			
			// ReceiveData is not resized here, so the payload must fit the buffer already sized by
			// AnzahlToReadWrite. Bytes past size keep their previous contents.
			if (size < 0 || size > data.Length - offset || size > ReceiveData.Length)
				throw new NotEnoughDataException("Received data does not match the length field.");

			Array.Copy(data, offset, ReceiveData, 0, size);

			Status = eStatus.StatFertig;
		}
		public override string ToString() { return (String.Format(@"Auftrag_PNET {0}", Handle)); }
	}

	public class Auftrag_MODBUS : Auftrag
	{
		public Byte BusAdr { get; set; }
		public Byte Code { get; set; }
		public ushort Adr { get; set; }
		public ushort Offset { get; set; }


		public Auftrag_MODBUS() : base()
		{
			Protokoll = eProtokoll.MODBUS_Anfrage;
			Buskoppler = 0;
			BusAdr = 0;
			// write und read sind immer möglich
			Code = 0;
			Adr = 0;
			Offset = 0;
		}

		public Auftrag_MODBUS(Byte buskoppler, Byte busadr) : this()
		{
			Buskoppler = buskoppler;
			BusAdr = busadr;
			// write und read sind immer möglich
			Code = 0;
			Adr = 0;
			AnzahlToReadWrite = 0;
		}

		public Auftrag_MODBUS(Byte buskoppler, Byte busadr, Byte code, ushort adr, ushort anzahltoreadwrite) : this()
		{
			RW = eRW.Read;
			Buskoppler = buskoppler;
			BusAdr = busadr;
			Code = code;
			Adr = adr;
			AnzahlToReadWrite = anzahltoreadwrite;
			Array.Resize(ref ReceiveData, AnzahlToReadWrite);
		}

		public Auftrag_MODBUS(Byte buskoppler, Byte busadr, Byte code, ushort adr, ushort anzahltoreadwrite, eRW rw) : this(buskoppler, busadr, code, adr, anzahltoreadwrite)
		{
			RW = rw;
		}

		internal override Exception CreateSendData()
		{
			try
			{
				// bei ungerader Zahl Bytes werden eines mehr gelesen, da sonst die Kommunikation nicht geht 
				if ((AnzahlToReadWrite % 2) > 0)
				{
					// This goes through the setter, so ReceiveData grows too; e.g. a count of 5
					// becomes 6, and anzahl below is 3.
					AnzahlToReadWrite++;
				}

				// Number of 16-bit registers, half the byte count.
				ushort anzahl = (ushort)(AnzahlToReadWrite / 2);

				if (RW == eRW.Read)
				{
					// Read request: coupler, bus address, function code, start address and
					// register count, each 16-bit value high byte first on little-endian hosts.
					// Reads accept any Code.
					data = new Byte[7] {
						Buskoppler,
						BusAdr,
						Code,
						BitConverter.GetBytes(Adr)[1],
						BitConverter.GetBytes(Adr)[0],
						BitConverter.GetBytes(anzahl)[1],
						BitConverter.GetBytes(anzahl)[0]
					};
				}
				else
				{
					switch (Code)
					{
						// Function code 6 writes a single register: the header has no count, and
						// only the first two SendData bytes are copied, at index 5.
						case 6:
							if (SendData.Length < 2)
								return new ModbusProtokollException("Not enough data to send! FunctionCode 6 requires 2 bytes data!");

							data = new Byte[5] {
								Buskoppler,
								BusAdr,
								Code,
								BitConverter.GetBytes(Adr)[1],
								BitConverter.GetBytes(Adr)[0],
							};

							Array.Resize(ref data, data.Length + SendData.Length);
							Array.Copy(SendData, 0, data, 5, 2); // bei CODE06 nur 2 Bytes kopieren

							break;
						case 16:
							// Function code 16 adds the register count and a byte count; the byte
							// count is AnzahlToReadWrite cast to Byte, so it wraps above 255. E.g.
							// 6 bytes gives anzahl 3 and byte count 6, with SendData from index 8.
							data = new Byte[8] {
								Buskoppler,
								BusAdr,
								Code,
								BitConverter.GetBytes(Adr)[1],
								BitConverter.GetBytes(Adr)[0],
								BitConverter.GetBytes(anzahl)[1],
								BitConverter.GetBytes(anzahl)[0],
								(Byte)AnzahlToReadWrite
							};

							Array.Resize(ref data, data.Length + SendData.Length);
							SendData.CopyTo(data, 8);

							break;
						default:
							// Any other function code on a write returns an error without building
							// a frame.
							return new ModbusProtokollException(String.Format("FunctionCode {0} is not supported!", Code));
					}
				}
				return new NoError();
			}
			catch (Exception ex)
			{
				return ex;
			}
		}

		internal override void GetReceivedData()
		{
			if (data.Length < 4 + 2)
				throw new NotEnoughDataException("Received data is shorter than the header.");

			// The length field also counts bus address, function code and byte count, so the
			// payload starts at 9; e.g. a field value of 9 gives 6 bytes from data[9..14].
			int length = GarnenoData.rUInt16(data, 4) - 3; // -3 da mir die Busadr + ModbusCode + AnzahlBytesData
			int offset = 4 + 2 + 3;

			if (length < 0 || data.Length < offset || length > data.Length - offset)
				throw new NotEnoughDataException("Received data does not match the length field.");

			// ReceiveData takes the actual reply length, which can differ from AnzahlToReadWrite;
			// the property itself keeps its value.
			Array.Resize(ref ReceiveData, length);

			Array.Copy(data, offset, ReceiveData, 0, length);

			Status = eStatus.StatFertig;
		}
		public override string ToString() { return (String.Format(@"Auftrag_MODBUS Handle:{3,5} BK:{0,2}, BusAdr:{1,3}, Adr:{2,5}", Buskoppler, BusAdr, Adr, Handle)); }

	}

	public class Auftrag_MBUS : Auftrag
	{
		public Byte BusAdr { get; set; }
		public Byte Befehl { get; set; }

		public Auftrag_MBUS()
		{
			Protokoll = eProtokoll.MBUS_Anfrage;
			Buskoppler = 0;
			BusAdr = 0;
			Befehl = 0;
		}

		public Auftrag_MBUS(Byte buskoppler, Byte busadr, Byte befehl) : this()
		{
			Buskoppler = buskoppler;
			BusAdr = busadr;
			Befehl = befehl;
		}

		internal override Exception CreateSendData()
		{
			throw new NotImplementedException();
		}

		internal override void GetReceivedData()
		{
			throw new NotImplementedException();
		}
	}

	public class Auftrag_EIBNK1 : Auftrag
	{
		public Byte NK1Kanal { get; set; }
		public Char Typ { get; set; }



		public Auftrag_EIBNK1() : base()
		{
			Protokoll = eProtokoll.EIBNK1_Anfrage;
			NK1Kanal = 0;
			Typ = 'A';
			Buskoppler = 0;
		}

		public Auftrag_EIBNK1(Byte buskoppler, Byte nk1kanal, char typ) : this()
		{
			Buskoppler = buskoppler;
			NK1Kanal = nk1kanal;
			Typ = typ;
		}


		/// <summary>
		/// Gibt |rDouble(0)| > 0.5 zurück
		/// </summary>
		public Boolean EIBasBool { get { return Math.Abs(rDouble(0)) > 0.5; } }
		/// <summary>
		/// Convert rounds the double to the nearest integer, with halves going to even, and throws
		/// OverflowException when the value is out of range, e.g. a negative value for UInt32.
		/// </summary>
		public UInt32 EIBasUInt32 { get { return Convert.ToUInt32(rDouble(0)); } }
		public Int32 EIBasInt32 { get { return Convert.ToInt32(rDouble(0)); } }
		public float EIBasSingle { get { return Convert.ToSingle(rDouble(0)); } }

		internal override Exception CreateSendData()
		{
			throw new NotImplementedException();
		}

		internal override void GetReceivedData()
		{
			throw new NotImplementedException();
		}
	}

	public class Auftrag_EMIS : Auftrag
	{
		public ushort Befehl { get; set; }

		public Auftrag_EMIS() : base()
		{
			Protokoll = eProtokoll.EMIS_Befehl;
			Befehl = 0;
		}

		public Auftrag_EMIS(ushort befehl) : this()
		{
			Befehl = befehl;
		}

		internal override Exception CreateSendData()
		{
			try
			{
				// The frame is the command, high byte first on little-endian hosts, followed by
				// SendData, with no coupler byte; e.g. Befehl 258 gives {1, 2}.
				data = new Byte[2] { BitConverter.GetBytes(Befehl)[1], BitConverter.GetBytes(Befehl)[0] };

				Array.Resize(ref data, data.Length + SendData.Length);
				SendData.CopyTo(data, 2);

				return new NoError();
			}
			catch (Exception ex)
			{
				return ex;
			}
		}

		/// <summary>
		/// Parses the reply exactly as Auftrag_Raw does: a length field at 4 minus one, payload
		/// from byte 7.
		/// </summary>
		internal override void GetReceivedData()
		{
			int offset = 4 + 2 + 1;
			if (data.Length < offset)
				throw new NotEnoughDataException("Received data is shorter than the header.");

			int size = GarnenoData.rUInt16(data, 4) - 1; // -1 da die Buskopplernummer nicht mehr dabei ist
			if (size < 0 || size > data.Length - offset)
				throw new NotEnoughDataException("Received data does not match the length field.");

			Array.Resize(ref ReceiveData, size);
			Array.Copy(data, offset, ReceiveData, 0, size);

			Status = eStatus.StatFertig;
		}
		public override string ToString() { return String.Format(@"Auftrag_EMIS {0}", Handle); }
	}
	
		public class Auftrag_PLMASTER : Auftrag
		{

		/// <summary>
		/// Abgang defaults to 1 in both the initializer and the constructor.
		/// </summary>
		public Byte Abgang { get; set; } = 1;
		public Byte BlockNr { get; set; } = 0;
		public ushort Offset { get; set; } = 0;
				
		public Auftrag_PLMASTER()
			{
				Protokoll = eProtokoll.PLMASTER_Anfrage;
				Buskoppler = 0;
				Abgang = 1;
				BlockNr = 0;
				Offset = 0;
			}

		public Auftrag_PLMASTER(byte buskoppler, byte blockNr) : this()
		{
			Buskoppler = buskoppler;
			BlockNr = blockNr;
		}

		public Auftrag_PLMASTER(byte buskoppler, byte blockNr, ushort offset) : this(buskoppler, blockNr)
		{ Offset = offset; }

		internal override Exception CreateSendData()
			{
				throw new NotImplementedException();
			}

			internal override void GetReceivedData()
			{
				throw new NotImplementedException();
			}
		public override string ToString() { return (String.Format(@"Auftrag_PLMASTER {0}", Handle)); }
	}

	public class PQM_Buskoppler
	{
		PQM_Com pqm;
		/// <summary>
		/// Keyed by the ID of each record; a duplicate ID makes SortedList.Add throw
		/// ArgumentException, which the outer catch returns as the result.
		/// </summary>
		public SortedList<byte, BuskopplerInfo> BKs = new SortedList<byte, BuskopplerInfo>();

		public PQM_Buskoppler(string IpAddr)
		{
			pqm = new PQM_Com(IpAddr, 8000);
		}

		/// <summary>
		/// BKs is cleared before connecting, so after an error it is empty or only partly filled.
		/// The connection is closed in finally whether or not the job succeeded.
		/// </summary>
		public async Task<Exception> GetBuskopplerListe()
		{
			try
			{
				BKs.Clear();

				if (!pqm.Connect())
					return pqm.LastEx;

				try
				{
					/// EMIS 0x01 02
					Auftrag_EMIS _a = new Auftrag_EMIS(0x0102);

					Exception er = await pqm.Do_Auftrag_Async(_a);

					if (er is NoError)
					{
						// Each record is 63 bytes: ID 1, name 40, type text 12, type number 2,
						// version 2, serial 6.
						int felderwidth = 63;
						// Integer division drops a trailing partial record; e.g. 130 reply bytes
						// give 2 records.
						int numberOfBKs = _a.ReceiveData.Length / felderwidth;
						int StartPosi = 0;

						for (int BkCounter = 0; BkCounter < numberOfBKs; BkCounter++)
						{
							StartPosi = BkCounter * felderwidth;

							var BuskInfo = new BuskopplerInfo()
							{
								ID = _a.rByte((ushort)StartPosi),
								Name = _a.rString((ushort)(StartPosi + 1), 40, false),
								TypStr = _a.rString((ushort)(StartPosi + 41), 12),
								TypNr = _a.rUInt16((ushort)(StartPosi + 41 + 12)),
								Version = _a.rUInt16((ushort)(StartPosi + 41 + 12 + 2)),
								SerNr = _a.rString((ushort)(StartPosi + 41 + 12 + 2 + 2), (ushort)6),
							};

							BKs.Add(BuskInfo.ID, BuskInfo);
						}
						return new NoError();
					}
					else
					{
						return er;
					}
				}
				finally
				{
					pqm.Close();
				}
			}
			catch (Exception ex)
			{
				return ex;
			}
		}
	}

	public class BuskopplerInfo
	{
		public byte ID { get; set; }
		public string Name { get; set; }
		public string TypStr { get; set; }
		public ushort TypNr { get; set; }
		public ushort Version { get; set; }
		public string SerNr { get; set; }

		public override string ToString()
		{
			// ID and type number are shown with at least two digits, and the name is left-aligned
			// in 40 characters.
			return String.Format("ID: {0:D2}; Typ: {1:D2}; Name: {2,-40}", ID, TypNr, Name);
		}
	}
}
