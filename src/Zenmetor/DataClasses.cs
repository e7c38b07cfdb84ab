/*
 * Defines the request and response objects exchanged with the Telbeto service, along with the
 * player, attribute and player-info records they carry. Request types set every field in their
 * constructors. Where a version is present, they copy it from Config, and they pass any password
 * through Common.EncodeMD5 before storing it. Most requests have a second overload that takes a
 * passthrough value; the first overload sets it to null. Response types have only a parameterless
 * constructor and public settable properties, so they are filled in property by property after
 * construction. Every class overrides ToString to build an indented multi-line dump that nests the
 * ToString of the records it contains, and responses end the dump with the base class's
 * StatusToString.
 */
using System;
using System.Collections.Generic;

using LitJson;

using zenmetor.Telbeto;

namespace zenmetor
{
  namespace Telbeto
  {
    /// <summary>
    /// Pairs one player with a list of attributes. It is the element type of the lists carried by
    /// SetAttributesForPlayersRequest and SetAttributesForPlayersResponse.
    /// </summary>
    public class PlayerAndAttributes
    {
            /// <summary>
            /// Starts with an empty attribute list, so callers can Add attributes straight away
            /// without creating the list themselves.
            /// </summary>
            public PlayerAndAttributes(PlayerInfo playerInfo)
            {
                    this.playerInfo = playerInfo;
                    attributes = new List<PlayerAttribute>();
            }

            /// <summary>
            /// Leaves both properties null until they are set. ToString tolerates a null list, and
            /// a null playerInfo prints as empty text because string concatenation turns null into
            /// an empty string.
            /// </summary>
            public PlayerAndAttributes()
            {
            }

            public PlayerInfo playerInfo { get; set; }
            public List<PlayerAttribute> attributes { get; set; }


            /// <summary>
            /// Builds the dump as a player section followed by one block per attribute, each block
            /// ending in a newline. For example, playerId "p1", no nickname and one attribute
            /// level=3 give "   playerInfo: \n    playerId: p1\n    nickName: \n   attributes: \n
            /// name: level\n    value: 3\n".
            /// </summary>
            public override string ToString()
            {
                string attributesString = string.Empty;
                // A null list yields an empty attributes section instead of an exception; an empty
                // list gives the same output.
                if(attributes != null){
                    foreach(PlayerAttribute playerAttribute in attributes){
                        attributesString = attributesString + playerAttribute + "\n";
                    }
                }
                string toString = "   playerInfo: \n" + playerInfo + "\n"
                        + "   attributes: \n" + attributesString + "";
                return toString;
            }
    }

    /// <summary>
    /// A single named value attached to a player. The value is typed object, so it can hold a
    /// number, text or any other type.
    /// </summary>
    public class PlayerAttribute
    {
            /// <summary>
            /// Stores both arguments as given; neither a null name nor a null value is rejected.
            /// </summary>
            public PlayerAttribute(string name, object value)
            {
                    this.name = name;
                    this.value = value;
            }

            public PlayerAttribute()
            {
            }

            public string name { get; set; }
            public object value { get; set; }

            /// <summary>
            /// The value is printed through its own ToString, and a null value prints as nothing
            /// after "value: ". The four-space indent lines this up under the three-space labels of
            /// PlayerAndAttributes.
            /// </summary>
            public override string ToString()
            {
                String toString = "    name: " + name + "\n"
                        + "    value: " + value + "";
                return toString;
            }
    }

    /// <summary>
    /// Identifies a player by playerId, with an optional nickName. Every constructor except the
    /// parameterless one sets playerId, and only the two-argument one sets nickName.
    /// </summary>
    public class PlayerInfo
    {
            public PlayerInfo()
            {
            }

            public PlayerInfo(string playerId)
            {
                    this.playerId = playerId;
            }

            public PlayerInfo(string playerId, string nickName)
            {
                    this.playerId = playerId;
                    this.nickName = nickName;
            }

            public string playerId { get; set; }
            public string nickName { get; set; }

            /// <summary>
            /// Equality looks only at playerId and ignores nickName, so PlayerInfo("p7","Ann")
            /// equals PlayerInfo("p7"). Any object that is not a PlayerInfo is compared through its
            /// ToString, so the same instance also equals the plain string "p7".
            /// </summary>
            public override bool Equals(object o)
            {
                    // A null argument never matches; it returns false before playerId is touched.
                    if(o == null){
                            return false;
                    }
                    if(o is PlayerInfo){
                            return playerId.Equals(((PlayerInfo)o).playerId);
                    } else {
                            // This branch is what lets a raw id string, or any object whose
                            // ToString yields the id, compare equal to a PlayerInfo.
                            return playerId.Equals(o.ToString());
                    }
            }

            /// <summary>
            /// Returns one constant for every instance. This keeps the hash consistent with Equals
            /// even when a PlayerInfo compares equal to an object of another type, because any two
            /// equal objects then share the same hash.
            /// </summary>
            public override int GetHashCode()
            {
                return 0;
            }

            /// <summary>
            /// Uses a four-space indent because this text is always nested under a "playerInfo:"
            /// label in the containing dumps.
            /// </summary>
            public override string ToString()
            {
                String toString = "    playerId: " + playerId + "\n"
                        + "    nickName: " + nickName + "";
                return toString;
            }
    }


    /// <summary>
    /// Asks for a new player to be registered by login id, email and password for a given game id.
    /// </summary>
    public class RegisterEmailPlayerRequest : AbstractTelbetoMessage
    {
            /// <summary>
            /// The password property receives the result of Common.EncodeMD5, not the argument
            /// itself, so a built request never holds the text the caller passed. Protocol and SDK
            /// versions are copied from Config at this moment, so later changes to Config do not
            /// affect an already-built request.
            /// </summary>
            public RegisterEmailPlayerRequest(string loginId, string email, string password, string gameId)
            {
                    this.loginId = loginId;
                    this.email = email;
                    // Only the constructors apply the encoding; assigning the password property
                    // directly afterwards stores whatever value is assigned.
                    this.password = Common.EncodeMD5(password);
                    this.gameId = gameId;
                    protocolVersion = Config.protocolVersion;
                    clientSdkVersion = Config.clientSdkVersion;
                    // passthrough is declared on the base message class. It is cleared explicitly
                    // here so this overload always sends it as null.
                    passthrough = null;
            }

            /// <summary>
            /// Same as the overload above, but also keeps the caller's passthrough value on the
            /// base class.
            /// </summary>
            public RegisterEmailPlayerRequest(string loginId, string email, string password, string gameId, string passthrough)
            {
                    this.loginId = loginId;
                    this.email = email;
                    this.password = Common.EncodeMD5(password);
                    this.gameId = gameId;
                    this.protocolVersion = Config.protocolVersion;
                    this.clientSdkVersion = Config.clientSdkVersion;
                    this.passthrough = passthrough;
            }


            public string loginId { get; set; }
            public string email { get; set; }
            public string password { get; set; }
            public string gameId { get; set; }

            public int protocolVersion { get; set; }
            public String clientSdkVersion { get; set; }


            /// <summary>
            /// Lists every field in declaration order with a two-space indent, and puts passthrough
            /// last.
            /// </summary>
            public override string ToString()
            {
                String toString = "RegisterEmailPlayerRequest: \n  loginId: " + loginId + "\n"
                        + "  email: " + email + "\n"
                        + "  password: " + password + "\n"
                        + "  gameId: " + gameId + "\n"
                        + "  protocolVersion: " + protocolVersion + "\n"
                        + "  clientSdkVersion: " + clientSdkVersion + "\n"
                        + "  passthrough: " + passthrough + "";
                return toString;
            }
    }


    /// <summary>
    /// The service's answer to an email registration. It carries an id, a session, the player
    /// record, an expiry time and the login id.
    /// </summary>
    public class RegisterEmailPlayerResponse : AbstractTelbetoResponseMessage
    {
            public RegisterEmailPlayerResponse()
            {
            }

            public string zenmetorId { get; set; }
            public string session { get; set; }
            public PlayerInfo playerInfo { get; set; }
            /// <summary>
            /// DateTime is a value type, so until this is set it holds DateTime.MinValue rather
            /// than null.
            /// </summary>
            public DateTime expireTime { get; set; }
            public string loginId { get; set; }


            /// <summary>
            /// Puts playerInfo on its own lines under its label and ends with the status text
            /// supplied by the base class's StatusToString.
            /// </summary>
            public override string ToString()
            {
                String toString = "RegisterEmailPlayerResponse: \n  zenmetorId: " + zenmetorId + "\n"
                        + "  session: " + session + "\n"
                        + "  playerInfo: \n" + playerInfo + "\n"
                        + "  loginId: " + loginId + "\n"
                        + "  expireTime: " + expireTime + "\n"
                        + "  " + StatusToString() + "";
                return toString;
            }
    }


    /// <summary>
    /// Asks for a player to be registered with an access token plus a client id and client secret
    /// for a given game.
    /// </summary>
    public class RegisterFacebookPlayerRequest : AbstractTelbetoMessage
    {
            /// <summary>
            /// Unlike the email request, every credential here is stored exactly as passed, with no
            /// encoding step. The versions are copied from Config as in the other register
            /// requests.
            /// </summary>
            public RegisterFacebookPlayerRequest(string loginId, string accessToken, string clientId, string clientSecret, string gameId)
            {
                    this.loginId = loginId;
                    this.accessToken = accessToken;
                    this.clientId = clientId;
                    this.clientSecret = clientSecret;
                    this.gameId = gameId;
                    protocolVersion = Config.protocolVersion;
                    clientSdkVersion = Config.clientSdkVersion;
                    passthrough = null;
            }

            /// <summary>
            /// Same as the overload above, but also keeps the caller's passthrough value.
            /// </summary>
            public RegisterFacebookPlayerRequest(string loginId, string accessToken, string clientId, string clientSecret, string gameId, string passthrough)
            {
                    this.loginId = loginId;
                    this.accessToken = accessToken;
                    this.clientId = clientId;
                    this.clientSecret = clientSecret;
                    this.gameId = gameId;
                    this.protocolVersion = Config.protocolVersion;
                    this.clientSdkVersion = Config.clientSdkVersion;
                    this.passthrough = passthrough;
            }


            public string loginId { get; set; }
            public string accessToken { get; set; }
            public string clientId { get; set; }
            public string clientSecret { get; set; }
            public string gameId { get; set; }

            public int protocolVersion { get; set; }
            public String clientSdkVersion { get; set; }


            /// <summary>
            /// Prints every field in declaration order, with passthrough last.
            /// </summary>
            public override string ToString()
            {
                String toString = "RegisterFacebookPlayerRequest: \n  loginId: " + loginId + "\n"
                        + "  accessToken: " + accessToken + "\n"
                        + "  clientId: " + clientId + "\n"
                        + "  clientSecret: " + clientSecret + "\n"
                        + "  gameId: " + gameId + "\n"
                        + "  protocolVersion: " + protocolVersion + "\n"
                        + "  clientSdkVersion: " + clientSdkVersion + "\n"
                        + "  passthrough: " + passthrough + "";
                return toString;
            }
    }


    /// <summary>
    /// Has the same fields and dump layout as RegisterEmailPlayerResponse; only the header text
    /// differs.
    /// </summary>
    public class RegisterFacebookPlayerResponse : AbstractTelbetoResponseMessage
    {
            public RegisterFacebookPlayerResponse()
            {
            }

            public string zenmetorId { get; set; }
            public string session { get; set; }
            public PlayerInfo playerInfo { get; set; }
            public DateTime expireTime { get; set; }
            public string loginId { get; set; }


            public override string ToString()
            {
                String toString = "RegisterFacebookPlayerResponse: \n  zenmetorId: " + zenmetorId + "\n"
                        + "  session: " + session + "\n"
                        + "  playerInfo: \n" + playerInfo + "\n"
                        + "  loginId: " + loginId + "\n"
                        + "  expireTime: " + expireTime + "\n"
                        + "  " + StatusToString() + "";
                return toString;
            }
    }


    /// <summary>
    /// Links a push-notification device token to a device id with a list of tags. Unlike the
    /// register requests, it sets no protocol or SDK version.
    /// </summary>
    public class RegisterPushNotificationTokenRequest : AbstractTelbetoMessage
    {
            /// <summary>
            /// The tags list is stored by reference, so changes the caller makes to that list after
            /// construction also show up in this request.
            /// </summary>
            public RegisterPushNotificationTokenRequest(string deviceUDID, string pushNotificationDeviceToken, List<string> tags)
            {
                    this.deviceUDID = deviceUDID;
                    this.pushNotificationDeviceToken = pushNotificationDeviceToken;
                    this.tags = tags;
                    passthrough = null;
            }

            public RegisterPushNotificationTokenRequest(string deviceUDID, string pushNotificationDeviceToken, List<string> tags, string passthrough)
            {
                    this.deviceUDID = deviceUDID;
                    this.pushNotificationDeviceToken = pushNotificationDeviceToken;
                    this.tags = tags;
                    this.passthrough = passthrough;
            }


            public string deviceUDID { get; set; }
            public string pushNotificationDeviceToken { get; set; }
            public List<string> tags { get; set; }


            /// <summary>
            /// Joins the tags with two spaces after each one, including the last. For example,
            /// ["a","b"] becomes "a  b  ", and a null list prints an empty tags line.
            /// </summary>
            public override string ToString()
            {
                string tagsString = string.Empty;
                if(tags != null){
                    foreach(string tag in tags){
                        tagsString = tagsString + tag + "  ";
                    }
                }
                String toString = "RegisterPushNotificationTokenRequest: \n"
                        + "  deviceUDID: " + deviceUDID + "\n"
                        + "  pushNotificationDeviceToken: " + pushNotificationDeviceToken + "\n"
                        + "  tags: " + tagsString + "\n"
                        + "  passthrough: " + passthrough + "";
                return toString;
            }
    }


    /// <summary>
    /// Carries only the status from the base class; its dump is the header followed by
    /// StatusToString.
    /// </summary>
    public class RegisterPushNotificationTokenResponse : AbstractTelbetoResponseMessage
    {
            public RegisterPushNotificationTokenResponse()
            {
            }


            public override string ToString()
            {
                String toString = "RegisterPushNotificationTokenResponse: \n  " + StatusToString() + "";
                return toString;
            }
    }


    /// <summary>
    /// Asks for players matching a list of identifiers of one PlayerCredentialType, with a count
    /// limit given by maxPlayersToReturn.
    /// </summary>
    public class SearchForPlayersRequest : AbstractTelbetoMessage
    {
            /// <summary>
            /// The count is stored unchanged, with no range check, so zero or a negative value is
            /// passed on as is.
            /// </summary>
            public SearchForPlayersRequest(PlayerCredentialType playerCredentialType, List<string> identifiers, int maxPlayersToReturn)
            {
                    this.playerCredentialType = playerCredentialType;
                    this.identifiers = identifiers;
                    this.maxPlayersToReturn = maxPlayersToReturn;
                    passthrough = null;
            }

            public SearchForPlayersRequest(PlayerCredentialType playerCredentialType, List<string> identifiers, int maxPlayersToReturn, string passthrough)
            {
                    this.playerCredentialType = playerCredentialType;
                    this.identifiers = identifiers;
                    this.maxPlayersToReturn = maxPlayersToReturn;
                    this.passthrough = passthrough;
            }


            public PlayerCredentialType playerCredentialType { get; set; }
            public List<string> identifiers { get; set; }
            public int maxPlayersToReturn { get; set; }


            /// <summary>
            /// Joins the identifiers with two spaces after each one, the same way the push token
            /// request joins its tags. A null list prints an empty line.
            /// </summary>
            public override string ToString()
            {
                string identifiersString = string.Empty;
                if(identifiers != null){
                    foreach(string id in identifiers){
                        identifiersString = identifiersString + id + "  ";
                    }
                }
                String toString = "SearchForPlayersRequest: \n  playerCredentialType: " + playerCredentialType + "\n"
                        + "  identifiers: " + identifiersString + "\n"
                        + "  maxPlayersToReturn: " + maxPlayersToReturn + "\n"
                        + "  passthrough: " + passthrough + "";
                return toString;
            }
    }


    /// <summary>
    /// Returns the matched players as a list of DetailedPlayerInfo, which stays null until set.
    /// </summary>
    public class SearchForPlayersResponse : AbstractTelbetoResponseMessage
    {
            public SearchForPlayersResponse()
            {
            }

            public List<DetailedPlayerInfo> players { get; set; }


            /// <summary>
            /// Prints each player through its own ToString followed by a newline. An extra blank
            /// line follows before the status line from the base class.
            /// </summary>
            public override string ToString()
            {
                String playersString = string.Empty;
                if(players != null){
                    foreach(DetailedPlayerInfo playerInfo in players){
                        playersString = playersString + playerInfo + "\n";
                    }
                }
                String toString = "SearchForPlayersResponse: \n  players:\n" + playersString + "\n" + "  " + StatusToString() + "";
                return toString;
            }
    }


    /// <summary>
    /// Asks for a push notification to be sent to a list of player ids. Besides the message, it can
    /// carry localization keys and arguments, a launch image, a display number, a sound file, tags,
    /// custom key/value data and scheduled times.
    /// </summary>
    public class SendPlayerPushNotificationRequest : AbstractTelbetoMessage
    {
        /// <summary>
        /// A short overload for a plain message. It nulls every localization, image and sound field
        /// and sets displayNumber to 0.
        /// </summary>
        public SendPlayerPushNotificationRequest(List<string> playerIds,
                                                 string message,
                                                 List<string> tags,
                                                 Dictionary<string,string> customData,
                                                 List<DateTime> scheduledTime)
        {
            this.playerIds = playerIds;
            this.message = message;
            this.localizedViewButtonKey = null;
            this.localizedMessageKey = null;
            this.localizedMessageKeyArgs = null;
            this.launchImage = null;
            this.displayNumber = 0;
            this.soundFileName = null;
            this.tags = tags;
            this.customData = customData;
            this.scheduledTime = scheduledTime;
            // Neither overload takes a passthrough argument, so on a newly built request of this
            // type passthrough is always null.
            passthrough = null;
        }

        /// <summary>
        /// The full overload stores every argument as given; the lists, array and dictionary are
        /// kept by reference.
        /// </summary>
        public SendPlayerPushNotificationRequest(List<string> playerIds,
                                                 string message,
                                                 string localizedViewButtonKey,
                                                 string localizedMessageKey,
                                                 string[] localizedMessageKeyArgs,
                                                 string launchImage,
                                                 int displayNumber,
                                                 string soundFileName,
                                                 List<string> tags,
                                                 Dictionary<string,string> customData,
                                                 List<DateTime> scheduledTime)
        {
            this.playerIds = playerIds;
            this.message = message;
            this.localizedViewButtonKey = localizedViewButtonKey;
            this.localizedMessageKey = localizedMessageKey;
            this.localizedMessageKeyArgs = localizedMessageKeyArgs;
            this.launchImage = launchImage;
            this.displayNumber = displayNumber;
            this.soundFileName = soundFileName;
            this.tags = tags;
            this.customData = customData;
            this.scheduledTime = scheduledTime;
            passthrough = null;
        }

        public List<string> playerIds {get; set;}
        public string message {get;set;}
        
        public string localizedViewButtonKey {get; set;}
        public string localizedMessageKey {get; set;}
        public string[] localizedMessageKeyArgs {get; set;}
        public string launchImage {get; set;}
        public int displayNumber {get; set;}
        public string soundFileName {get;set;}
        
        public List<string> tags {get;set;}
        public Dictionary<string,string> customData {get;set;}
        public List<DateTime> scheduledTime {get;set;}

        /// <summary>
        /// Ids are separated by one space, tags by two, and custom-data pairs and scheduled times
        /// by one space. Each pair prints in KeyValuePair's "[key, value]" form, so {"k":"v"}
        /// becomes "[k, v] ". A null collection gives an empty line.
        /// </summary>
        public override string ToString()
        {
            string ids = string.Empty;
            if(playerIds != null){
                foreach(string id in playerIds){
                    ids = ids + id + " ";
                }
            }
            string tagsString = string.Empty;
            if(tags != null){
                foreach(string tag in tags){
                    tagsString = tagsString + tag + "  ";
                }
            }
            string customDataString = string.Empty;
            if(customData != null){
                foreach(KeyValuePair<string,string> cd in customData){
                    customDataString = customDataString + cd + " ";
                }
            }
            string scheduledTimesString = string.Empty;
            if(scheduledTime != null){
                foreach(DateTime st in scheduledTime){
                    scheduledTimesString = scheduledTimesString + st + " ";
                }
            }
            // The message is printed on its own line below its label.
            String toString ="SendPlayerPushNotificationRequest: \n  playerIds: " + ids + "\n"
                    + "  message: \n" + message + "\n"
                    + "  localizedMessageKeyArgs: \n" + localizedMessageKeyArgs + "\n"
                    + "  tags: " + tagsString + "\n"
                    + "  customData: " + customDataString + "\n"
                    + "  scheduledTime: " + scheduledTimesString + "\n"
                    + "  passthrough: " + passthrough + "";
            return toString;
        }
    }

    /// <summary>
    /// Carries only the status from the base class.
    /// </summary>
    public class SendPlayerPushNotificationResponse : AbstractTelbetoResponseMessage
    {
        public SendPlayerPushNotificationResponse()
        {
        }

        public override string ToString()
        {
            String toString = "SendPlayerPushNotificationResponse: \n  " + StatusToString() + "";
            
            return toString;
        }
    }


    /// <summary>
    /// Sets attributes for several players in one request, with one PlayerAndAttributes entry per
    /// player.
    /// </summary>
    public class SetAttributesForPlayersRequest : AbstractTelbetoMessage
    {
            public SetAttributesForPlayersRequest(List<PlayerAndAttributes> playerAndAttributes)
            {
                    this.playerAndAttributes = playerAndAttributes;
                    passthrough = null;
            }

            public SetAttributesForPlayersRequest(List<PlayerAndAttributes> playerAndAttributes, string passthrough)
            {
                    this.playerAndAttributes = playerAndAttributes;
                    this.passthrough = passthrough;
            }


            public List<PlayerAndAttributes> playerAndAttributes { get; set; }


            /// <summary>
            /// Prints each entry through PlayerAndAttributes.ToString followed by a newline. A null
            /// list gives an empty section before passthrough.
            /// </summary>
            public override string ToString()
            {
                string playerAndAttributesString = string.Empty;
                if(playerAndAttributes != null){
                    foreach(PlayerAndAttributes playerAndAttribute in playerAndAttributes){
                        playerAndAttributesString = playerAndAttributesString + playerAndAttribute + "\n";
                    }
                }
                String toString = "SetAttributesForPlayersRequest: \n  playerAndAttributes: \n" + playerAndAttributesString + "\n"
                        + "  passthrough: " + passthrough + "";
                return toString;
            }
    }


    /// <summary>
    /// Returns a list of PlayerAndAttributes in the same shape as the request, followed by the
    /// status.
    /// </summary>
    public class SetAttributesForPlayersResponse : AbstractTelbetoResponseMessage
    {
            public SetAttributesForPlayersResponse()
            {
            }

            public List<PlayerAndAttributes> playerAndAttributes { get; set; }


            public override string ToString()
            {
                string playerAndAttributesString = string.Empty;
                if(playerAndAttributes != null){
                    foreach(PlayerAndAttributes playerAndAttribute in playerAndAttributes){
                        playerAndAttributesString = playerAndAttributesString + playerAndAttribute + "\n";
                    }
                }
                String toString = "SetAttributesForPlayersResponse: \n  playerAndAttributes: \n" + playerAndAttributesString + "\n"
                        + "  " + StatusToString() + "";
                return toString;
            }
    }


    /// <summary>
    /// Sets a list of attributes for a single player, identified by the playerId string rather than
    /// a PlayerInfo.
    /// </summary>
    public class SetAttributesRequest : AbstractTelbetoMessage
    {
            public SetAttributesRequest(string playerId, List<PlayerAttribute> attributes)
            {
                    this.playerId = playerId;
                    this.attributes = attributes;
                    passthrough = null;
            }

            public SetAttributesRequest(string playerId, List<PlayerAttribute> attributes, string passthrough)
            {
                    this.playerId = playerId;
                    this.attributes = attributes;
                    this.passthrough = passthrough;
            }


            public string playerId { get; set; }
            public List<PlayerAttribute> attributes { get; set; }


            /// <summary>
            /// Prints each attribute on its own lines below the player id, followed by a blank line
            /// and then passthrough.
            /// </summary>
            public override string ToString()
            {
                string attributesString = string.Empty;
                if(attributes != null){
                    foreach(PlayerAttribute playerAttribute in attributes){
                        attributesString = attributesString + playerAttribute + "\n";
                    }
                }
                String toString = "SetAttributesRequest: \n  playerId: " + playerId + "\n"
                        + "  attributes: \n" + attributesString + "\n"
                        + "  passthrough: " + passthrough + "";
                return toString;
            }
    }


    /// <summary>
    /// Returns the affected player's record along with the status.
    /// </summary>
    public class SetAttributesResponse : AbstractTelbetoResponseMessage
    {
            public SetAttributesResponse()
            {
            }

            public PlayerInfo playerInfo { get; set; }


            public override string ToString()
            {
                String toString = "SetAttributesResponse: \n  playerInfo: \n" + playerInfo + "\n"
                        + "  " + StatusToString() + "";
                return toString;
            }
    }


    /// <summary>
    /// Sends a list of Currency values; the list is stored by reference.
    /// </summary>
    public class SetCurrenciesRequest : AbstractTelbetoMessage
    {
            public SetCurrenciesRequest(List<Currency> currencies)
            {
                    this.currencies = currencies;
                    passthrough = null;
            }

            public SetCurrenciesRequest(List<Currency> currencies, string passthrough)
            {
                    this.currencies = currencies;
                    this.passthrough = passthrough;
            }


            public List<Currency> currencies { get; set; }


            /// <summary>
            /// The currencies text starts with a newline, so each currency appears on its own line
            /// below the label. A null or empty list reduces the dump to "  currencies: \n
            /// passthrough: " followed by the value.
            /// </summary>
            public override string ToString()
            {
                string currenciesString = "\n";
                if(currencies != null){
                    foreach(Currency currency in currencies){
                        currenciesString = currenciesString + currency + "\n";
                    }
                }
                String toString = "SetCurrenciesRequest: \n  currencies: " + currenciesString + "  passthrough: " + passthrough + "";
                return toString;
            }
    }


    /// <summary>
    /// Returns the player's record along with the status.
    /// </summary>
    public class SetCurrenciesResponse : AbstractTelbetoResponseMessage
    {
            public SetCurrenciesResponse()
            {
            }

            public PlayerInfo playerInfo { get; set; }


            public override string ToString()
            {
                String toString = "SetCurrenciesResponse: \n  playerInfo: \n" + playerInfo + "\n  " + StatusToString() + "";
                return toString;
            }
    }


    /// <summary>
    /// Asks for the password tied to an email to be changed for a given game.
    /// </summary>
    public class UpdateEmailPasswordRequest : AbstractTelbetoMessage
    {
            /// <summary>
            /// Both the old and the new password pass through Common.EncodeMD5 before they are
            /// stored, in the same way as RegisterEmailPlayerRequest, so both properties hold
            /// encoded values. Versions are copied from Config.
            /// </summary>
            public UpdateEmailPasswordRequest(string email, string oldPassword, string newPassword, string gameId)
            {
                    this.email = email;
                    this.oldPassword = Common.EncodeMD5(oldPassword);
                    this.newPassword = Common.EncodeMD5(newPassword);
                    this.gameId = gameId;
                    protocolVersion = Config.protocolVersion;
                    clientSdkVersion = Config.clientSdkVersion;
                    passthrough = null;
            }

            /// <summary>
            /// Same as the overload above, but also keeps the caller's passthrough value.
            /// </summary>
            public UpdateEmailPasswordRequest(string email, string oldPassword, string newPassword, string gameId, string passthrough)
            {
                    this.email = email;
                    this.oldPassword = Common.EncodeMD5(oldPassword);
                    this.newPassword = Common.EncodeMD5(newPassword);
                    this.gameId = gameId;
                    this.protocolVersion = Config.protocolVersion;
                    this.clientSdkVersion = Config.clientSdkVersion;
                    this.passthrough = passthrough;
            }


            public string email { get; set; }
            public string oldPassword { get; set; }
            public string newPassword { get; set; }
            public string gameId { get; set; }

            public int protocolVersion { get; set; }
            public String clientSdkVersion { get; set; }


            public override string ToString()
            {
                String toString = "UpdateEmailPasswordRequest: \n  email: " + email + "\n"
                        + "  oldPassword: " + oldPassword + "\n"
                        + "  newPassword: " + newPassword + "\n"
                        + "  gameId: " + gameId + "\n"
                        + "  protocolVersion: " + protocolVersion + "\n"
                        + "  clientSdkVersion: " + clientSdkVersion + "\n"
                        + "  passthrough: " + passthrough + "";
                return toString;
            }
    }


    /// <summary>
    /// Carries only the status from the base class.
    /// </summary>
    public class UpdateEmailPasswordResponse : AbstractTelbetoResponseMessage
    {
            public UpdateEmailPasswordResponse()
            {
            }


            public override string ToString()
            {
                String toString = "UpdateEmailPasswordResponse: \n  " + StatusToString() + "";
                return toString;
            }
    }


    /// <summary>
    /// Sends a purchase receipt string, stored exactly as passed.
    /// </summary>
    public class ValidateInAppPurchaseRequest : AbstractTelbetoMessage
    {
            public ValidateInAppPurchaseRequest(string receipt)
            {
                    this.receipt = receipt;
                    passthrough = null;
            }

            public ValidateInAppPurchaseRequest(string receipt, string passthrough)
            {
                    this.receipt = receipt;
                    this.passthrough = passthrough;
            }


            public string receipt { get; set; }


            public override string ToString()
            {
                String toString = "ValidateInAppPurchaseRequest: \n  receipt: " + receipt + "\n  passthrough: " + passthrough + "";
                return toString;
            }
    }


    /// <summary>
    /// Reports whether the receipt was accepted, which product it was for, and the player's record.
    /// </summary>
    public class ValidateInAppPurchaseResponse : AbstractTelbetoResponseMessage
    {
            public ValidateInAppPurchaseResponse()
            {
            }

            /// <summary>
            /// A bool defaults to false, so an unset response reads as not valid.
            /// </summary>
            public bool valid { get; set; }
            public string productId { get; set; }
            public PlayerInfo playerInfo { get; set; }


            public override string ToString()
            {
                // Prints valid first, then the nested playerInfo, then productId, and ends with
                // the status from the base class.
                String toString = "ValidateInAppPurchaseResponse: \n  valid: " + valid + "\n  playerInfo: \n" + playerInfo + "\n  productId: " + productId + "\n  " + StatusToString() + "";
                return toString;
            }
    }

  }

}
