/*
 * A Json.NET converter: writing unwraps each obscured value to its plain int or float, and reading
 * wraps the number back into a new obscured value. CanConvert limits it to those two types.
 */
using System;
using System.Globalization;
using CodeStage.AntiCheat.ObscuredTypes;
using Newtonsoft.Json;

/// <summary>
/// Writes ObscuredInt and ObscuredFloat as plain JSON numbers and reads them back, so saves hold
/// plain values.
/// </summary>
public class ObscuredValueConverter : JsonConverter
{
    public override bool CanConvert(Type objectType)
    {
        return objectType == typeof(ObscuredInt) || objectType == typeof(ObscuredFloat);
    }

    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
        if (value is ObscuredInt)
        {
            writer.WriteValue((int)(ObscuredInt)value);
        }
        else
        {
            writer.WriteValue((float)(ObscuredFloat)value);
        }
    }

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
        if (objectType == typeof(ObscuredInt))
        {
            // Json.NET hands integers over as long and decimals as double, so Convert narrows them
            // here; a number outside int range throws OverflowException.
            ObscuredInt i = Convert.ToInt32(reader.Value, CultureInfo.InvariantCulture);
            return i;
        }
        // Every type other than ObscuredInt lands here, and CanConvert leaves only ObscuredFloat.
        ObscuredFloat f = Convert.ToSingle(reader.Value, CultureInfo.InvariantCulture);
        return f;
    }
}
