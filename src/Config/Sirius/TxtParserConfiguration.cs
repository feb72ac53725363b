/*
 * Reads and writes Windows-1250 text files line by line, moving values into and out of the shared
 * SiriusConfiguration.Instance singleton. Configuration lines are "key; value" pairs, and keys
 * starting with "TL." carry button entries whose last field is a flag byte: bit 0 is priority and
 * bits 6–7 give the button type. History lines are ";"-separated with a timestamp first and are
 * inserted into a collection the caller passes in. The loaders stop at the first line that fails,
 * write the reason to Log and close the stream. The savers write into the given FileStream and
 * close it when the writer is disposed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows;

namespace Miviro.SiriusConfig.Config.Sirius
{
    public static class TxtParserConfiguration
    {

        /// <summary>
        /// Returns true only when every line parses. A null stream returns false and logs nothing.
        /// On failure, settings taken from earlier lines stay on the singleton.
        /// </summary>
        public static bool LoadConfiguration(Stream stream)
        {
            if (stream != null)
            {
                try
                {
                    using (var reader = new StreamReader(stream, Encoding.GetEncoding(1250)))
                    {
                        // Peek is negative at end of stream, so every line is read, including
                        // blank lines in the middle. A blank line makes ParsingString return false
                        // and stops the load.
                        while (reader.Peek() >= 0)
                        {
                            if (!ParsingString(reader.ReadLine()))
                                return false;
                        }
                        return true;
                    }
                }
                catch (Exception ex)
                {
                    SiriusConfiguration.Instance.Log += $"Chyba při čtení konfigurace: '{ex.ToString()}'";
                }
                finally
                {
                    // Runs on every path, including the early return false, so the caller never
                    // has to close the stream.
                    stream.Close();
                }
            }
            return false;
        }

        /// <summary>
        /// Uses the same loop as LoadConfiguration, but here blank lines are skipped instead of
        /// stopping the load, because ParsingHistoryString returns true for them.
        /// </summary>
        public static bool LoadHistory(Stream stream, SortedObservableCollection<HistoryEvent> events)
        {
            if (stream != null)
            {
                try
                {
                    using (var reader = new StreamReader(stream, Encoding.GetEncoding(1250)))
                    {
                        while (reader.Peek() >= 0)
                        {
                            if (!ParsingHistoryString(reader.ReadLine(), events))
                                return false;
                        }
                        return true;
                    }
                }
                catch (Exception ex)
                {
                    SiriusConfiguration.Instance.Log += $"Chyba při čtení archivu: '{ex.ToString()}'";
                }
                finally
                {
                    stream.Close();
                }
            }
            return false;
        }

        /// <summary>
        /// Applies one configuration line to the singleton. Returns true for a known scalar key or
        /// any "TL." key, and false for an unknown key, a line without the separator, a blank line
        /// or any parse exception.
        /// </summary>
        private static bool ParsingString(string line)
        {
            try
            {
                if (!String.IsNullOrEmpty(line))
                {
                    // The separator is semicolon plus space, the same as SaveConfiguration writes.
                    // A line such as "PagerBeepTime;5" stays a single field and is logged as an
                    // empty key.
                    string[] fields = line.Split(new String[] { "; " }, StringSplitOptions.None);
                    if (fields.Length > 1)
                    {
                        switch (fields[0])
                        {
                            case "SerialNum":
                                // Stored exactly as read. The names below are stripped of trailing
                                // whitespace.
                                SiriusConfiguration.Instance.SerialNum = fields[1];
                                break;
                            case "PagerUserName":
                                SiriusConfiguration.Instance.PagerUserName = fields[1].TrimEnd();
                                break;
                            case "PagerUserSurname":
                                SiriusConfiguration.Instance.PagerUserSurname = fields[1].TrimEnd();
                                break;
                            case "PagerActiveTime":
                                // byte.Parse throws for non-numeric text or values outside 0–255.
                                // The catch below logs the error and returns false.
                                SiriusConfiguration.Instance.PagerActiveTime = byte.Parse(fields[1]);
                                break;
                            case "PagerVibrateTime":
                                SiriusConfiguration.Instance.PagerVibrateTime = byte.Parse(fields[1]);
                                break;
                            case "PagerBeepTime":
                                SiriusConfiguration.Instance.PagerBeepTime = byte.Parse(fields[1]);
                                break;
                            case "PagerAlarmNotifyTime":
                                SiriusConfiguration.Instance.PagerAlarmNotifyTime = byte.Parse(fields[1]);
                                break;
                            case "PagerMaxNotifications":
                                SiriusConfiguration.Instance.PagerMaxNotifications = byte.Parse(fields[1]);
                                break;
                            case "FeatureFlags":
                                SiriusConfiguration.Instance.FeatureFlags = byte.Parse(fields[1]);
                                break;
                            default:
                                // For "TL.12" Remove(0, 3) leaves "12", so i is 12. If the index
                                // does not parse or there are fewer than three fields, the break
                                // is reached with nothing added, and the line still counts as
                                // parsed.
                                if (fields[0].StartsWith("TL."))
                                {
                                    int i;
                                    // Only three fields are checked here, but fields[3] and
                                    // fields[4] are read, so a line with three or four fields
                                    // throws and is logged as an error.
                                    if (int.TryParse(fields[0].Remove(0, 3), out i) && fields.Length > 2)
                                    {
                                        int flags = int.Parse(fields[4]);
                                        // Worked example: flags 129 (0x81) gives priority true,
                                        // and 0x81 & 0xC0 is 0x80, so the type is Br. Flags 0 or
                                        // 0x40 keep the type Tl.
                                        bool priority = (flags & 0x01) > 0;
                                        Enums.ButtonTypes buttonType = Enums.ButtonTypes.Tl;
                                        if ((flags & 0x0C0) == 0x80)
                                            buttonType = Enums.ButtonTypes.Br;
                                        else if ((flags & 0x0C0) == 0xC0)
                                            buttonType = Enums.ButtonTypes.Orth;
                                        var button = new Config.ButtonDescription(i, fields[1].TrimEnd(), fields[2].TrimEnd(), ushort.Parse(fields[3]), buttonType, priority);
                                        // The add is queued to the WPF dispatcher rather than run
                                        // here, so ButtonDescriptions can still be incomplete when
                                        // LoadConfiguration returns true.
                                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                                        {
                                            SiriusConfiguration.Instance.ButtonDescriptions.Add(button);
                                        }));
                                    }
                                    break;
                                }

                                // Any other key is logged in upper case and stops the whole load.
                                SiriusConfiguration.Instance.Log += $"Chyba při čtení konfigurace: - klíč '{fields[0].ToUpper()}'";
                                return false;
                        }
                        return true;
                    }
                    else
                    {
                        SiriusConfiguration.Instance.Log += $"Chyba při čtení konfigurace: - prázdný klíč";
                        return false;
                    }
                }
                // Reached only for a null or empty line, which returns false without a log entry.
                return false;
            }
            catch (Exception ex)
            {
                SiriusConfiguration.Instance.Log += $"Chyba při čtení konfigurace: '{ex.ToString()}'";
            }
            return false;
        }


        /// <summary>
        /// Adds one history line to events. Returns true for a blank line or a line added, and
        /// false with a log entry otherwise.
        /// </summary>
        private static bool ParsingHistoryString(string line, SortedObservableCollection<HistoryEvent> events)
        {
            try
            {
                if (!String.IsNullOrEmpty(line))
                {
                    // The plain ";" separator matches SaveHistory. Text after any fourth semicolon
                    // becomes extra fields that are not read.
                    string[] fields = line.Split(new String[] { ";" }, StringSplitOptions.None);
                    if (fields.Length > 1)
                    {
                        var key = fields[0];
                        // Read in the exact form that SaveHistory writes, whatever the culture.
                        if (DateTime.TryParseExact(key, "dd.MM.yyyy HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime dt))
                        {
                            // Exactly two fields pass the length check but fields[2] and
                            // fields[3] are read, so such lines throw and return false through
                            // the catch.
                            var _event = new HistoryEvent(dt, fields[1], fields[2], fields[3]);
                            events.AddSorted(_event); // přidá uživateli události vzestupně podle času
                            return true;
                        }
                        else
                        {
                            // A first field that is not a timestamp in this exact format stops the
                            // history load.
                            SiriusConfiguration.Instance.Log += $"Chyba při čtení konfigurace: - klíč '{key.ToUpper()}'";
                            return false;
                        }
                    }
                    else
                    {
                        SiriusConfiguration.Instance.Log += $"Chyba při čtení konfigurace: - prázdný klíč";
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                SiriusConfiguration.Instance.Log += $"Chyba při čtení konfigurace: '{ex.ToString()}'";
                return false;
            }
            // Only a null or empty line reaches here, so it is skipped without error.
            return true;
        }

        /// <summary>
        /// Writes the nine scalar keys in fixed order, then one "TL." line per button. Returns true
        /// whenever it finishes, and write exceptions propagate to the caller. Disposing the writer
        /// also closes fs.
        /// </summary>
        public static bool SaveConfiguration(FileStream fs)
        {
            using (var writer = new StreamWriter(fs, Encoding.GetEncoding(1250)))
            {
                writer.WriteLine("SerialNum" + "; " + SiriusConfiguration.Instance.SerialNum);
                writer.WriteLine("PagerUserName" + "; " + SiriusConfiguration.Instance.PagerUserName);
                writer.WriteLine("PagerUserSurname" + "; " + SiriusConfiguration.Instance.PagerUserSurname);
                writer.WriteLine("PagerActiveTime" + "; " + SiriusConfiguration.Instance.PagerActiveTime);
                writer.WriteLine("PagerVibrateTime" + "; " + SiriusConfiguration.Instance.PagerVibrateTime);
                writer.WriteLine("PagerBeepTime" + "; " + SiriusConfiguration.Instance.PagerBeepTime);
                writer.WriteLine("PagerAlarmNotifyTime" + "; " + SiriusConfiguration.Instance.PagerAlarmNotifyTime);
                writer.WriteLine("PagerMaxNotifications" + "; " + SiriusConfiguration.Instance.PagerMaxNotifications);
                writer.WriteLine("FeatureFlags" + "; " + SiriusConfiguration.Instance.FeatureFlags);

                if (SiriusConfiguration.Instance.ButtonDescriptions != null)
                {
                    foreach (var d in SiriusConfiguration.Instance.ButtonDescriptions)
                    {
                        // Worked example: a Br button with priority gives 0x01 | 0x80 = 129, which
                        // the loader decodes back to Br with priority. A type outside the three
                        // listed leaves bits 6–7 clear, and that reads back as Tl.
                        byte flags = d.Priority ? (byte)0x01 : (byte)0x00;
                        if (d.ButtonType == Enums.ButtonTypes.Tl)
                            flags |= 0x40;
                        else if (d.ButtonType == Enums.ButtonTypes.Br)
                            flags |= 0x80;
                        else if (d.ButtonType == Enums.ButtonTypes.Orth)
                            flags |= 0xC0;

                        // Field order is surname then name, matching the loader's fields[1] and
                        // fields[2].
                        writer.WriteLine("TL." + d.ButtonNumber.ToString() + "; " + d.Surname + "; " + d.Name + "; " + d.Code.ToString() + "; " + flags);
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// Writes only the events whose month matches the file name. The whole history is filtered
        /// for each file, so one call per monthly file is needed.
        /// </summary>
        public static bool SaveHistory(FileStream fs)
        {
            using (var writer = new StreamWriter(fs, Encoding.GetEncoding(1250)))
            {
                if (SiriusConfiguration.Instance.CurrentHistory != null)
                {
                    // Takes the five characters just before the last dot as a "yy_MM" key. The
                    // name needs at least five characters before its last dot, or Substring
                    // throws.
                    var dot = fs.Name.LastIndexOf(".");
                    var yymm = fs.Name.Substring(dot - 5, 5);
                    foreach (var d in SiriusConfiguration.Instance.CurrentHistory)
                    {
                        // Compares the event's two-digit year and month in the same "yy_MM" form,
                        // so events from other months are left out of this file.
                        if (d.EventTime.ToString("yy_MM") == yymm)
                            writer.WriteLine(d.EventTime.ToString("dd.MM.yyyy HH:mm:ss") + ";" + d.EventPager + ";" + d.EventSource + ";" + d.EventText);
                    }
                }
                return true;
            }
        }
    }
}
