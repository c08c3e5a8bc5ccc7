using Prirovio.GemCard;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Prirovio.SmartCardPlayer
{
    /// <summary>
    /// Sends named commands to a card. The names come from an APDU list file (ApduList.xml):
    /// &lt;Apdu Name=".." Class="00" Ins="B0" /&gt; elements giving each command's class and
    /// instruction in hex; P1, P2, Le and the data come with each call.
    /// </summary>
    public class APDUPlayer
    {
        private readonly CardBase card;
        private readonly Dictionary<string, APDUCommand> commands;

        /// <summary>
        /// Every command sent, with the card's response, in order.
        /// </summary>
        public List<APDULog> Log { get; } = new List<APDULog>();

        public APDUPlayer(string apduListXmlPath, CardBase card)
        {
            this.card = card;
            commands = XDocument.Load(apduListXmlPath).Root.Elements("Apdu").ToDictionary(
                e => (string)e.Attribute("Name"),
                e => new APDUCommand { Class = System.Convert.ToByte((string)e.Attribute("Class"), 16), Ins = System.Convert.ToByte((string)e.Attribute("Ins"), 16) });
        }

        /// <summary>
        /// Throws KeyNotFoundException for a name the list does not hold.
        /// </summary>
        public APDUResponse ProcessCommand(string name, APDUParam param)
        {
            APDUCommand known = commands[name];
            var command = new APDUCommand { Class = known.Class, Ins = known.Ins, P1 = param.P1, P2 = param.P2, Le = param.Le, Data = param.Data };
            APDUResponse response = card.Transmit(command);
            Log.Add(new APDULog { ApduCmd = command, ApduResp = response });
            return response;
        }
    }

    /// <summary>
    /// One exchange of the player's log.
    /// </summary>
    public class APDULog
    {
        public APDUCommand ApduCmd { get; set; }
        public APDUResponse ApduResp { get; set; }
    }
}
