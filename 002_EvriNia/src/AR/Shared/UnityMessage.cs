/*
 * Frames commands and their data as text for the IPC link and parses them back out of a growing
 * character stream. BuildMessage writes the command, the data length and the data, each followed
 * by a space. ParseMessage reads one such frame at a given index and reports where the next one
 * begins. UnityMessageParser keeps unconsumed input between reads and calls ParseMessage until a
 * frame is incomplete, so a frame split across reads is returned once its remainder arrives.
 */
using System;
using System.Collections.Generic;

namespace EvriNia.AR.Shared
{
    /// <summary>
    /// Message protocol: COMMAND LEN DATA COMMAND LEN DATA ..., each part followed by a space.
    /// 
    /// To avoid escaping, DATA is read as LEN characters following the space after LEN.
    /// </summary>
    public class UnityMessage
    {
        public const string ConnectedCommand = "connected";
        public const string UnityPausedCommand = "unity_paused";
        public const string UnityResumedCommand = "unity_resumed";
        public const string SetRouteCommand = "set_route";
        public const string RouteSplitsCommand = "route_splits";
        public const string SetSlopeCommand = "set_slope";
        public const string SetPowerCommand = "set_power";
        public const string SaveActivityCommand = "save_activity";
        public const string QuitCommand = "quit";
        public const string AddRiderCommand = "add_rider";
        public const string RemoveRiderCommand = "remove_rider";
        public const string UpdateRiderCommand = "update_rider";
        public const string RiderGearChangedCommand = "set_gear";
        public const string AddVirtualRiderCommand = "add_virtual_rider";
        public const string SetEnvironmentCommand = "set_environment";

        /// <summary>
        /// Command words must not contain a space, because a command ends at the first one.
        /// </summary>
        public const char Delimiter = ' ';

        public string Command { get; private set; }
        public string Data { get; private set; }

        public UnityMessage(string command, string data)
        {
            Command = command;
            Data = data;
        }

        public string BuildMessage()
        {
            return BuildMessage(Command, Data);
        }

        public static string BuildMessage(string command)
        {
            return BuildMessage(command, null);
        }

        /// <summary>
        /// Null data is sent with length 0. For example, ("set_gear", "abc") gives "set_gear 3 abc
        /// ", and ("quit") gives "quit 0  " with two trailing spaces. Length counts UTF-16 chars,
        /// matching the Substring in ParseMessage.
        /// </summary>
        public static string BuildMessage(string command, string data)
        {
            if (data == null)
            {
                data = string.Empty;
            }

            return $"{command}{Delimiter}{data.Length}{Delimiter}{data}{Delimiter}";
        }

        /// <summary>
        /// Parse message from whole message, starting from startIndex. If there isn't a full message, returns null and startIndex.
        /// </summary>
        /// <param name="message">The input message.</param>
        /// <param name="startIndex">The start parsing index.</param>
        /// <param name="nextStartIndex">Next start index for next message if any.</param>
        public static UnityMessage ParseMessage(string message, int startIndex, out int nextStartIndex)
        {
            // Leading spaces are skipped. A command with no space after it yet is incomplete, so
            // the frame is retried later from the same startIndex.
            string command = NextMessagePart(message, startIndex, out int endCommandIndex);
            if (command == null)
            {
                nextStartIndex = startIndex;
                return null;
            }

            //move to data length index
            int dataLengthIndex = endCommandIndex + 1;

            string dataLength = NextMessagePart(message, dataLengthIndex, out int endLengthIndex);
            if (dataLength == null)
            {
                nextStartIndex = startIndex;
                return null;
            }

            // A non-numeric length skips only the command and resumes at the length token so
            // parsing can resynchronise. In "xx yy 3 abc " the next attempt reads yy as the
            // command and abc as its data.
            if (!int.TryParse(dataLength, out int data_length))
            {
                nextStartIndex = dataLengthIndex;
                return null;
            }

            // Zero length yields null Data and resumes just after the length's space. The frame's
            // trailing space is then skipped as a leading space on the next parse.
            if (data_length == 0)
            {
                nextStartIndex = endLengthIndex + 1;
                return new UnityMessage(command, null);
            }

            // Incomplete data: "set_gear 3 ab" has length 13, and 10 + 3 + 1 = 14 > 13, so the
            // parser waits. The space after the data is not required, since "set_gear 3 abc"
            // (length 14) already parses.
            if (endLengthIndex + data_length + 1 > message.Length)
            {
                nextStartIndex = startIndex;
                return null;
            }

            // For "set_gear 3 abc " the length token ends at index 10, so data is the three chars
            // from index 11 and the next start is 14, the frame's trailing space.
            string data = message.Substring(endLengthIndex + 1, data_length);

            nextStartIndex = endLengthIndex + data_length + 1;
            return new UnityMessage(command, data);
        }

        private static string NextMessagePart(string message, int startIndex, out int endIndex)
        {
            startIndex = IndexOfNextMessagePart(message, startIndex, out endIndex);
            if (startIndex != -1)
            {
                return message.Substring(startIndex, endIndex - startIndex);
            }

            return null;
        }

        /// <summary>
        /// Returns where the next part starts after skipping spaces and sets endIndex to the space
        /// that ends it. If no ending space has arrived yet, both results are -1.
        /// </summary>
        private static int IndexOfNextMessagePart(string message, int startIndex, out int endIndex)
        {
            while (startIndex < message.Length && message[startIndex] == Delimiter)
            {
                startIndex++;
            }

            endIndex = message.IndexOf(Delimiter, startIndex);
            if (endIndex != -1)
            {
                return startIndex;
            }

            return -1;
        }
    }

    /// <summary>
    /// Parses message stream and returns messages. Can be called while adding data.
    /// </summary>
    public class UnityMessageParser
    {
        private string input = String.Empty;
        /// <summary>
        /// Index of the first character of input not yet consumed by a parsed message.
        /// </summary>
        private int nextStartIndex = 0;

        public UnityMessageParser(string input = "")
        {
            SetInput(input);
        }

        /// <summary>
        /// Replaces all input and restarts parsing at its beginning; null becomes empty.
        /// </summary>
        public void SetInput(string input)
        {
            this.input = input ?? String.Empty;
            nextStartIndex = 0;
        }

        public void AddInput(string input)
        {
            // Drops the consumed prefix before appending, so the buffer keeps only unparsed text.
            // A null argument adds nothing, since string concatenation treats null as empty.
            this.input = this.input.Substring(nextStartIndex) + input ?? String.Empty;
            nextStartIndex = 0;
        }

        /// <summary>
        /// Lazy: each step parses one more frame. Enumeration stops at the first incomplete frame,
        /// which stays buffered until the next AddInput.
        /// </summary>
        public IEnumerable<UnityMessage> ParseAll()
        {
            var message = ParseNext();
            while (message != null)
            {
                yield return message;
                message = ParseNext();
            }
        }

        public UnityMessage ParseNext()
        {
            int lastStartIndex = -1;
            // Loops only while ParseMessage moves the index forward. An incomplete frame returns
            // the same index and ends the loop, while a bad length token advances the index and
            // parsing goes on.
            while (nextStartIndex > lastStartIndex && nextStartIndex < input.Length)
            {
                lastStartIndex = nextStartIndex;

                var message = UnityMessage.ParseMessage(input, nextStartIndex, out nextStartIndex);

                if (message != null)
                {
                    return message;
                }
            }

            return null;
        }
    }
}
