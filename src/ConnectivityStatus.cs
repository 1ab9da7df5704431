/*
 * Declares a three-state connectivity result, with Ok as the zero default.
 */
namespace SyvaVex;
public enum ConnectivityStatus { Ok, InvalidKey, Unreachable }
