/*
 * Defines a request that asks to change one currency by an int delta, which can be negative since
 * it is a plain int, and the reply that returns a PlayerInfo and a Currency. The reply's ToString
 * also appends the status text from the response base class.
 */
namespace zenmetor.Telbeto
{
    public class ApplyCurrencyDeltaRequest : AbstractTelbetoMessage 
    {
        // constructors
        public ApplyCurrencyDeltaRequest(int currencyType, int delta)

        {
            this.currencyType = currencyType;
            this.delta = delta;
            // This overload leaves passthrough null, and string concatenation in ToString prints a
            // null as empty text after its label.
            this.passthrough = null;
        }
        public ApplyCurrencyDeltaRequest(int currencyType, int delta, string passthrough)

        {
            this.currencyType = currencyType;
            this.delta = delta;
            this.passthrough = passthrough;
        }


        // properties
        public int currencyType { get; set; }
        public int delta { get; set; }
        

        // methods
        public override string ToString()
        {
            return "ApplyCurrencyDeltaRequest: \n" +
                   "  currencyType: " + currencyType + "\n" +
                   "  delta: " + delta + "\n" +
                   "  passthrough: " + passthrough;
        }

    }

    public class ApplyCurrencyDeltaResponse : AbstractTelbetoResponseMessage
    {
        // constructors
        public ApplyCurrencyDeltaResponse()
        {
        }


        // properties
        public PlayerInfo playerInfo { get; set; }
        public Currency currency { get; set; }


        // methods
        public override string ToString()
        {
            // playerInfo and currency each start on a new line after their labels and print
            // through their own ToString, so a null value leaves an empty line.
            return "ApplyCurrencyDeltaResponse: \n" +
                   "  playerInfo: \n" + playerInfo + "\n" +
                   "  currency: \n" + currency + "\n" +
                   "  " + StatusToString();
        }

    }

}
