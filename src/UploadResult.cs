/*
 * Declares three upload outcomes, with Accepted as the zero default.
 */
namespace SyvaVex;

public enum UploadResult { Accepted, Rejected, Retry }
