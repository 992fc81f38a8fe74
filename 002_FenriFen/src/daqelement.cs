/*
 * Holds one sample: a channel number, a signed value and a timestamp, set by the constructor and
 * read through getters.
 */
using System;

internal class daqelement
{
	private UInt32	channel;
	private Int32	data;
	private UInt64	timestamp;

	public daqelement(UInt32 c,Int32 d,UInt64 ts) {
		channel = c;
		data = d;
		timestamp = ts;
	}

	public daqelement() {
	}

	public UInt32 get_channel() {
		return channel;
	}

	public Int32 get_data() {
		return data;
	}

	public UInt64 get_timestamp() {
		return timestamp;
	}
}
