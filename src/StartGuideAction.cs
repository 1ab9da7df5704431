/*
 * Declares the start guide actions, with None first so it is the default.
 */
namespace SyvaVex;

public enum StartGuideAction { None, Company, Rescan, StartTracking, Settings, CurrentTrip, Logbook, Transfers }
