/*
 * Settings for how one device appears in a report: which statistics to compute over a time window
 * and whether a chart goes with it. FormatMessage renders them as text using the device's own
 * calculations. The serialization pair turns the settings into an eight-slot object array,
 * optionally wrapped in BinaryFormatter bytes whose reading admits only the array, string and
 * boolean types. Sorting and display use the device's current name, looked up through
 * DeviceManager.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;

namespace DorlaTra
{
	public class ReportDeviceInfo : IComparable<ReportDeviceInfo>
	{
		public Guid DeviceGuid = Guid.Empty;
		public bool IncludeChart = true;
		public bool IncludeMinValue = false;
		public bool IncludeMaxValue = false;
		public bool IncludeMaxIncrease = false;
		public bool IncludeMaxDecrease = false;
		public bool IncludeTotalIncrease = false;
		public bool IncludeTotalDecrease = false;

		/// <summary>
		/// Writes a device-name header, then one tab-indented, CRLF-ended line per enabled
		/// statistic in fixed order; with only IncludeChart set, the result is the name line plus
		/// the chart note.
		/// </summary>
		public string FormatMessage(TrackedDevice device, DateTime reportStart, DateTime reportEnd)
		{
			StringBuilder buffer = new StringBuilder();
			buffer.Append(device.DeviceName);
			buffer.Append(":\r\n");
			
			float value = 0.0f;
			
			if(IncludeMinValue)
			{
				value = device.CalcMinValue(reportStart, reportEnd);
				buffer.Append("\tMinimum Value: " + device.CachedDisplaySettings.FormatRate(value) + "\r\n");
			}
			
			if(IncludeMaxValue)
			{
				value = device.CalcMaxValue(reportStart, reportEnd);
				buffer.Append("\tMaximum Value: " + device.CachedDisplaySettings.FormatRate(value) + "\r\n");
			}
			
			if (IncludeMaxIncrease)
			{
				value = device.CalcMaxIncrease(reportStart, reportEnd);
				buffer.Append("\tMaximum Increase: " + device.CachedDisplaySettings.FormatRate(value) + "\r\n");
			}
			
			if (IncludeMaxDecrease)
			{
				value = device.CalcMaxDecrease(reportStart, reportEnd);
				buffer.Append("\tMaximum Decrease: " + device.CachedDisplaySettings.FormatRate(value) + "\r\n");
			}
			
			if (IncludeTotalIncrease)
			{
				value = device.CalcTotalIncrease(reportStart, reportEnd);
				buffer.Append("\tTotal Increase: " + device.CachedDisplaySettings.FormatRate(value) + "\r\n");
			}
			
			if (IncludeTotalDecrease)
			{
				value = device.CalcTotalDecrease(reportStart, reportEnd);
				buffer.Append("\tTotal Decrease: " + device.CachedDisplaySettings.FormatRate(value) + "\r\n");
			}
			
			if (IncludeChart)
			{
				buffer.Append("\t(see attached chart)\r\n");
			}
			
			return buffer.ToString();
		}

		#region Serialization/Deserialization
		/// <summary>
		/// Limits what BinaryFormatter may create while reading to the object array, strings and
		/// booleans, which are all that Serialize_V3 output contains. It matches on full type name
		/// alone, ignoring assembly, and any other type throws, aborting Deserialize_V2.
		/// </summary>
		private sealed class ValuesBinder : SerializationBinder
		{
			public override Type BindToType(string assemblyName, string typeName)
			{
				if (typeName == typeof(Object[]).FullName) return typeof(Object[]);
				if (typeName == typeof(String).FullName) return typeof(String);
				if (typeName == typeof(Boolean).FullName) return typeof(Boolean);
				throw new SerializationException("Unexpected type in report device data: " + typeName);
			}
		}

		public Byte[] Serialize_V2()
		{
			Object[] values = Serialize_V3();
			
			BinaryFormatter formatter = new BinaryFormatter();
			MemoryStream s = new MemoryStream();
			formatter.Serialize(s, values);
			return s.ToArray();
		}
		
		public Object[] Serialize_V3()
		{
			// Slot order is the format: slot 0 holds the GUID as 32 hex digits without hyphens
			// ("N"), and slots 1 to 7 hold the flags in field order; Deserialize_V3 reads the same
			// indices.
			Object[] values = new Object[8];
			values[0] = DeviceGuid.ToString("N");
			values[1] = IncludeChart;
			values[2] = IncludeMinValue;
			values[3] = IncludeMaxValue;
			values[4] = IncludeMaxIncrease;
			values[5] = IncludeMaxDecrease;
			values[6] = IncludeTotalIncrease;
			values[7] = IncludeTotalDecrease;
			return values;
		}
		
		public static ReportDeviceInfo Deserialize_V2(Byte[] data)
		{
			BinaryFormatter formatter = new BinaryFormatter();
			formatter.Binder = new ValuesBinder();
			MemoryStream s = new MemoryStream(data);
			Object[] values = (Object[])formatter.Deserialize(s);
			return Deserialize_V3(values);
		}
		
		/// <summary>
		/// Expects a string followed by seven booleans; a shorter array or other types throw from
		/// the index or the cast.
		/// </summary>
		public static ReportDeviceInfo Deserialize_V3(Object[] values)
		{
			ReportDeviceInfo reportDeviceInfo = new ReportDeviceInfo();
			reportDeviceInfo.DeviceGuid = new Guid((string)values[0]);
			reportDeviceInfo.IncludeChart = (bool)values[1];
			reportDeviceInfo.IncludeMinValue = (bool)values[2];
			reportDeviceInfo.IncludeMaxValue = (bool)values[3];
			reportDeviceInfo.IncludeMaxIncrease = (bool)values[4];
			reportDeviceInfo.IncludeMaxDecrease = (bool)values[5];
			reportDeviceInfo.IncludeTotalIncrease = (bool)values[6];
			reportDeviceInfo.IncludeTotalDecrease = (bool)values[7];
			return reportDeviceInfo;
		}
		#endregion
		
		/// <summary>
		/// Every field is a value type, so the copy shares nothing with the source.
		/// </summary>
		public ReportDeviceInfo Clone()
		{
			ReportDeviceInfo reportDeviceInfo = new ReportDeviceInfo();
			reportDeviceInfo.DeviceGuid = DeviceGuid;
			reportDeviceInfo.IncludeChart = IncludeChart;
			reportDeviceInfo.IncludeMinValue = IncludeMinValue;
			reportDeviceInfo.IncludeMaxValue = IncludeMaxValue;
			reportDeviceInfo.IncludeMaxIncrease = IncludeMaxIncrease;
			reportDeviceInfo.IncludeMaxDecrease = IncludeMaxDecrease;
			reportDeviceInfo.IncludeTotalIncrease = IncludeTotalIncrease;
			reportDeviceInfo.IncludeTotalDecrease = IncludeTotalDecrease;
			return reportDeviceInfo;
		}

		/// <summary>
		/// Orders by the devices' current names, placing devices that DeviceManager cannot find
		/// first; two different devices with the same name compare equal.
		/// </summary>
		public int CompareTo(ReportDeviceInfo other)
		{
			TrackedDevice deviceA = DeviceManager.GetDevice(this.DeviceGuid);
			TrackedDevice deviceB = DeviceManager.GetDevice(other.DeviceGuid);
			if (deviceA == null && deviceB == null) return 0;
			else if (deviceA == null) return -1;
			else if (deviceB == null) return 1;
			else return String.Compare(deviceA.DeviceName, deviceB.DeviceName);
		}
		
		public override string ToString()
		{
			// Falls back to a fixed label when DeviceManager returns null for the GUID.
			TrackedDevice device = DeviceManager.GetDevice(this.DeviceGuid);
			if (device != null) return device.DeviceName;
			else return "Unknown Device";
		}
	}
}
