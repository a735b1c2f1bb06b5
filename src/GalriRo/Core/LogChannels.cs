/*
 * Names three log channels, DEBUG, WARN and ERROR, numbered 0 to 2.
 */
namespace GalriRo.Core {
	public enum LogChannels {
		DEBUG,
		WARN,
		ERROR
	}
}
