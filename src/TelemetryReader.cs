using System.IO.MemoryMappedFiles;
using System.Runtime.Versioning;
using System.Text;

namespace SyvaVex;

[SupportedOSPlatform("windows")]
public sealed class TelemetryReader : IDisposable
{
	private readonly string _mapName;
	private MemoryMappedFile? _file;
	private MemoryMappedViewAccessor? _view;

	public TelemetryReader(string? mapName = null)
	{
		_mapName = mapName ?? "Local\\SCSTelemetry";
	}

	public bool IsConnected => _view is not null;

	public void Record(RouteRecorder recorder, TelemetrySnapshot snapshot)
	{
		if (_view is not null)
			recorder.Update(_view, snapshot);
	}

	public bool TryConnect()
	{
		// Connecting again while connected would leak the existing handles.
		if (IsConnected)
			return true;

		try
		{
			// Named maps exist only on Windows; elsewhere the game's memory is a file of the same name
			// in the temp folder, and a missing file means the same as a missing map.
			_file = OperatingSystem.IsWindows()
				? MemoryMappedFile.OpenExisting(_mapName, MemoryMappedFileRights.Read)
				: MemoryMappedFile.CreateFromFile(MapFile(_mapName), FileMode.Open, null, 0, MemoryMappedFileAccess.Read);
			_view = _file.CreateViewAccessor(0, 32768, MemoryMappedFileAccess.Read);
			return true;
		}
		catch (FileNotFoundException)
		{
			// The file may have opened before the view failed, so release whatever exists.
			Disconnect();
			return false;
		}
		catch (UnauthorizedAccessException)
		{
			Disconnect();
			return false;
		}
	}

	/// <summary>The file that stands in for the map where named maps do not exist.</summary>
	internal static string MapFile(string mapName) =>
		Path.Combine(Path.GetTempPath(), mapName.Replace('\\', '_').Replace('/', '_'));

	public void Disconnect()
	{
		_view?.Dispose();
		_file?.Dispose();
		_view = null;
		_file = null;
	}

	public TelemetrySnapshot? Read()
	{
		if (_view is null && !TryConnect())
			return null;

		// Non-null here, because a successful TryConnect always sets _view.
		var view = _view!;
		try
		{
			// Offsets must stay below the 32768-byte view. Speeds are converted from m/s by 3.6.
			// Cruise speed is only read when the value at offset 40 is 12. Route time is clamped
			// to one week (604800 s).
			var snapshot = new TelemetrySnapshot
			{
				SdkActive = ReadBool(view, 0),
				Paused = ReadBool(view, 4),
				Timestamp = view.ReadUInt64(8),
				PluginRevision = view.ReadUInt32(40),
				Game = view.ReadUInt32(52) == 2u ? "ATS" : "ETS2",
				GameTimeMinutes = view.ReadUInt32(64),
				TimeScale = view.ReadSingle(700),
				OnJob = ReadBool(view, 4300),
				JobFinished = ReadBool(view, 4301),
				JobCancelled = ReadBool(view, 4302),
				JobDelivered = ReadBool(view, 4303),
				Fined = ReadBool(view, 4304),
				FineOffence = ReadString(view, 3436, 32),
				FineAmount = Math.Abs(view.ReadInt64(4216)),
				Refueling = ReadBool(view, 4308),
				Cargo = ReadString(view, 2620, 64),
				CitySrc = ReadString(view, 3004, 64),
				CityDst = ReadString(view, 2748, 64),
				CompanySrc = ReadString(view, 3132, 64),
				CompanyDst = ReadString(view, 2876, 64),
				JobMarket = ReadString(view, 3404, 32),
				Truck = BuildTruckName(view),
				SpeedKmh = Math.Abs(view.ReadSingle(948)) * 3.6f,
				SpeedLimitKmh = Math.Max(0, view.ReadSingle(1068)) * 3.6f,
				CruiseControlSpeedKmh = view.ReadUInt32(40) == 12u ? CruiseSpeed(view.ReadSingle(988)) : null,
				WorldX = view.ReadDouble(2200),
				WorldY = view.ReadDouble(2208),
				WorldZ = view.ReadDouble(2216),
				Gear = view.ReadInt32(504),
				RouteDistanceKm = Math.Max(0, view.ReadSingle(1060)) / 1000.0f,
				RouteTime = TimeSpan.FromSeconds(Math.Clamp(view.ReadSingle(1064), 0, 7 * 24 * 60 * 60)),
				FuelLiters = Math.Max(0, view.ReadSingle(1000)),
				FuelCapacityLiters = Math.Max(0, view.ReadSingle(704)),
				FuelRangeKm = Math.Max(0, view.ReadSingle(1008)),
				EngineEnabled = ReadBool(view, 1576),
				CargoMassKg = view.ReadSingle(748),
				PlannedDistanceKm = view.ReadUInt32(100),
				TruckOdometerKm = view.ReadSingle(1056),
				CargoDamage = view.ReadSingle(1468),
				JobIncome = view.ReadUInt64(4000),
				WearEngine = Anteil(view.ReadSingle(1036)),
				WearTransmission = Anteil(view.ReadSingle(1040)),
				WearCabin = Anteil(view.ReadSingle(1044)),
				WearChassis = Anteil(view.ReadSingle(1048)),
				WearWheels = Anteil(view.ReadSingle(1052)),
				DeliveredDistanceKm = view.ReadSingle(1460),
				DeliveredCargoDamage = view.ReadSingle(1456),
				DeliveredRevenue = view.ReadInt64(4208),
				CancelledPenalty = view.ReadInt64(4200),
				JobFinishedTime = view.ReadUInt32(448),
			};
			return snapshot;
		}
		catch (Exception)
		{
			// Any failed read drops the mapping, so the next Read reconnects from scratch instead
			// of reusing a stale view.
			Disconnect();
			return null;
		}
	}

	private static string? BuildTruckName(MemoryMappedViewAccessor view)
	{
		var bank = ReadString(view, 2364, 64);
		var model = ReadString(view, 2492, 64);
		if (bank.Length == 0)
			return model;
		if (model.Length == 0)
			return bank;
		// A model name that already begins with the brand is kept as is: "Scania" and "Scania R"
		// give "Scania R", while "Volvo" and "FH" give "Volvo FH".
		return model.StartsWith(bank, StringComparison.OrdinalIgnoreCase) ? model : bank + " " + model;
	}

	private static bool ReadBool(MemoryMappedViewAccessor view, int offset) =>
		view.ReadByte(offset) != 0;

	/// <summary>
	/// Accepts 0 to 100 m/s, so 25 gives 90 km/h. NaN, infinity and out-of-range values give null.
	/// </summary>
	private static float? CruiseSpeed(float value) =>
		float.IsFinite(value) && value is >= 0 and <= 100f
			? value * 3.6f
			: null;

	/// <summary>
	/// Clamps wear to 0 to 1, and NaN or infinity counts as no wear.
	/// </summary>
	private static float Anteil(float wert) =>
		float.IsFinite(wert) ? Math.Clamp(wert, 0, 1) : 0;

	private static string ReadString(MemoryMappedViewAccessor view, int offset, int size = 64)
	{
		Span<byte> buffer = stackalloc byte[size];
		for (var index = 0; index < size; index++)
		{
			var value = view.ReadByte(offset + index);
			if (value == 0)
				return index == 0 ? string.Empty : Encoding.UTF8.GetString(buffer[..index]);
			buffer[index] = value;
		}

		// Reached only when all bytes are non-zero, meaning the field filled its whole size with
		// no terminator.
		return Encoding.UTF8.GetString(buffer).TrimEnd('\0');
	}

	public void Dispose() => Disconnect();
}
