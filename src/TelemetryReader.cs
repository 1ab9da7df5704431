/*
 * Reads a fixed-layout shared memory block written by a telemetry plugin and turns it into
 * TelemetrySnapshot objects. TryConnect opens the named map, or a same-named file in the temp
 * folder off Windows, plus a read-only view of TelemetryOffsets.MapSize bytes. Read connects on
 * demand and pulls each field at its offset, converting units and clamping values. The file and
 * view are the only state and are released together by Disconnect; a failed read disconnects, so
 * the next Read tries to connect again.
 */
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
		// A null argument selects the default map name from TelemetryOffsets.
		_mapName = mapName ?? TelemetryOffsets.MapName;
	}

	public bool IsConnected => _view is not null;

	public void Record(RouteRecorder recorder, TelemetrySnapshot snapshot)
	{
		// Record never connects by itself, so until TryConnect or Read succeeds the recorder gets
		// no update for this snapshot.
		if (_view is not null)
			recorder.Update(_view, snapshot);
	}

	public bool TryConnect()
	{
		// Calling again while connected keeps the existing view instead of opening a second one.
		if (IsConnected)
			return true;

		try
		{
			// Named maps exist only on Windows; elsewhere the game's memory is a file of the same name
			// in the temp folder, and a missing file means the same as a missing map.
			_file = OperatingSystem.IsWindows()
				? MemoryMappedFile.OpenExisting(_mapName, MemoryMappedFileRights.Read)
				: MemoryMappedFile.CreateFromFile(MapFile(_mapName), FileMode.Open, null, 0, MemoryMappedFileAccess.Read);
			// The view covers only the first MapSize bytes, so every offset Read uses must lie
			// inside that range.
			_view = _file.CreateViewAccessor(0, TelemetryOffsets.MapSize, MemoryMappedFileAccess.Read);
			return true;
		}
		catch (FileNotFoundException)
		{
			// Disconnect releases a file that opened before view creation failed, so IsConnected
			// stays false; exceptions other than these two reach the caller.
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

	/// <summary>
	/// The view is disposed before the file that backs it, and the fields are nulled so repeated
	/// calls do nothing and IsConnected turns false.
	/// </summary>
	public void Disconnect()
	{
		_view?.Dispose();
		_file?.Dispose();
		_view = null;
		_file = null;
	}

	/// <summary>
	/// Returns null when no connection can be made or when any read fails.
	/// </summary>
	public TelemetrySnapshot? Read()
	{
		if (_view is null && !TryConnect())
			return null;

		// Non-null here because TryConnect returned true or the view already existed.
		var view = _view!;
		try
		{
			// Speeds are read in metres per second and multiplied by 3.6, so 25 becomes 90 km/h.
			// Route time is clamped to 0 to 604800 seconds (one week), and the cruise speed is
			// filled only when the plugin revision equals TelemetryOffsets.ExpectedRevision.
			return new TelemetrySnapshot
			{
				SdkActive = ReadBool(view, TelemetryOffsets.SdkActive),
				Paused = ReadBool(view, TelemetryOffsets.Paused),
				Timestamp = view.ReadUInt64(TelemetryOffsets.Timestamp),
				PluginRevision = view.ReadUInt32(TelemetryOffsets.PluginRevision),
				Game = view.ReadUInt32(TelemetryOffsets.Game) == 2u ? "ATS" : "ETS2",
				GameTimeMinutes = view.ReadUInt32(TelemetryOffsets.GameTimeAbs),
				TimeScale = view.ReadSingle(TelemetryOffsets.TimeScale),
				OnJob = ReadBool(view, TelemetryOffsets.OnJob),
				JobFinished = ReadBool(view, TelemetryOffsets.JobFinished),
				JobCancelled = ReadBool(view, TelemetryOffsets.JobCancelled),
				JobDelivered = ReadBool(view, TelemetryOffsets.JobDelivered),
				Fined = ReadBool(view, TelemetryOffsets.Fined),
				FineOffence = ReadString(view, TelemetryOffsets.FineOffence, 32),
				FineAmount = Math.Abs(view.ReadInt64(TelemetryOffsets.FineAmount)),
				Refueling = ReadBool(view, TelemetryOffsets.Refuel),
				Cargo = ReadString(view, TelemetryOffsets.CargoName, TelemetryOffsets.StringSize),
				CitySrc = ReadString(view, TelemetryOffsets.CitySrc, TelemetryOffsets.StringSize),
				CityDst = ReadString(view, TelemetryOffsets.CityDst, TelemetryOffsets.StringSize),
				CompanySrc = ReadString(view, TelemetryOffsets.CompanySrc, TelemetryOffsets.StringSize),
				CompanyDst = ReadString(view, TelemetryOffsets.CompanyDst, TelemetryOffsets.StringSize),
				JobMarket = ReadString(view, TelemetryOffsets.JobMarket, 32),
				Truck = BuildTruckName(view),
				SpeedKmh = Math.Abs(view.ReadSingle(TelemetryOffsets.Speed)) * 3.6f,
				SpeedLimitKmh = Math.Max(0, view.ReadSingle(TelemetryOffsets.SpeedLimit)) * 3.6f,
				CruiseControlSpeedKmh = view.ReadUInt32(TelemetryOffsets.PluginRevision) == TelemetryOffsets.ExpectedRevision ? CruiseSpeed(view.ReadSingle(TelemetryOffsets.CruiseControlSpeed)) : null,
				WorldX = view.ReadDouble(TelemetryOffsets.TruckPositionX),
				WorldY = view.ReadDouble(TelemetryOffsets.TruckPositionY),
				WorldZ = view.ReadDouble(TelemetryOffsets.TruckPositionZ),
				Gear = view.ReadInt32(TelemetryOffsets.Gear),
				RouteDistanceKm = Math.Max(0, view.ReadSingle(TelemetryOffsets.RouteDistance)) / 1000.0f,
				RouteTime = TimeSpan.FromSeconds(Math.Clamp(view.ReadSingle(TelemetryOffsets.RouteTime), 0, 7 * 24 * 60 * 60)),
				FuelLiters = Math.Max(0, view.ReadSingle(TelemetryOffsets.Fuel)),
				FuelCapacityLiters = Math.Max(0, view.ReadSingle(TelemetryOffsets.FuelCapacity)),
				FuelRangeKm = Math.Max(0, view.ReadSingle(TelemetryOffsets.FuelRange)),
				EngineEnabled = ReadBool(view, TelemetryOffsets.EngineEnabled),
				CargoMassKg = view.ReadSingle(TelemetryOffsets.CargoMass),
				PlannedDistanceKm = view.ReadUInt32(TelemetryOffsets.PlannedDistanceKm),
				TruckOdometerKm = view.ReadSingle(TelemetryOffsets.TruckOdometer),
				CargoDamage = view.ReadSingle(TelemetryOffsets.CargoDamage),
				JobIncome = view.ReadUInt64(TelemetryOffsets.JobIncome),
				WearEngine = Anteil(view.ReadSingle(TelemetryOffsets.WearEngine)),
				WearTransmission = Anteil(view.ReadSingle(TelemetryOffsets.WearTransmission)),
				WearCabin = Anteil(view.ReadSingle(TelemetryOffsets.WearCabin)),
				WearChassis = Anteil(view.ReadSingle(TelemetryOffsets.WearChassis)),
				WearWheels = Anteil(view.ReadSingle(TelemetryOffsets.WearWheels)),
				DeliveredDistanceKm = view.ReadSingle(TelemetryOffsets.JobDeliveredDistanceKm),
				DeliveredCargoDamage = view.ReadSingle(TelemetryOffsets.JobDeliveredCargoDamage),
				DeliveredRevenue = view.ReadInt64(TelemetryOffsets.JobDeliveredRevenue),
				CancelledPenalty = view.ReadInt64(TelemetryOffsets.JobCancelledPenalty),
				JobFinishedTime = view.ReadUInt32(TelemetryOffsets.JobFinishedTime),
			};
		}
		catch (Exception)
		{
			// Any failure while reading drops the connection, so the next Read opens the map
			// afresh.
			Disconnect();
			return null;
		}
	}

	/// <summary>
	/// With brand "A" and model "A B" the model is returned as is; with model "B" the result is "A
	/// B". If both are empty, the empty model string is returned.
	/// </summary>
	private static string? BuildTruckName(MemoryMappedViewAccessor view)
	{
		var brand = ReadString(view, TelemetryOffsets.TruckBrand, TelemetryOffsets.StringSize);
		var model = ReadString(view, TelemetryOffsets.TruckName, TelemetryOffsets.StringSize);
		if (brand.Length == 0)
			return model;
		if (model.Length == 0)
			return brand;
		return model.StartsWith(brand, StringComparison.OrdinalIgnoreCase) ? model : brand + " " + model;
	}

	private static bool ReadBool(MemoryMappedViewAccessor view, int offset) =>
		view.ReadByte(offset) != 0;

	/// <summary>
	/// Only finite values from 0 to 100 m/s are accepted, so 25 gives 90 km/h; NaN, negative or
	/// larger values give null.
	/// </summary>
	private static float? CruiseSpeed(float value) =>
		float.IsFinite(value) && value is >= 0 and <= 100f
			? value * 3.6f
			: null;

	/// <summary>
	/// NaN or infinity gives 0; other values are clamped to the range 0 to 1, so 1.3 becomes 1.
	/// </summary>
	private static float Anteil(float wert) =>
		float.IsFinite(wert) ? Math.Clamp(wert, 0, 1) : 0;

	/// <summary>
	/// Bytes are copied until the first zero byte and decoded as UTF-8, so a zero at the first
	/// position gives an empty string. If no zero appears within size bytes, the whole buffer is
	/// decoded.
	/// </summary>
	private static string ReadString(MemoryMappedViewAccessor view, int offset, int size = TelemetryOffsets.StringSize)
	{
		Span<byte> buffer = stackalloc byte[size];
		for (var index = 0; index < size; index++)
		{
			var value = view.ReadByte(offset + index);
			if (value == 0)
				return index == 0 ? string.Empty : Encoding.UTF8.GetString(buffer[..index]);
			buffer[index] = value;
		}

		return Encoding.UTF8.GetString(buffer).TrimEnd('\0');
	}

	/// <summary>
	/// Dispose only closes the connection through Disconnect.
	/// </summary>
	public void Dispose() => Disconnect();
}
