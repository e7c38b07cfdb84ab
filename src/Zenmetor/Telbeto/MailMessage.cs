using System;
using System.Collections.Generic;
using LitJson;

namespace zenmetor.Telbeto
{
    /// <summary>
    /// Class used to hold the information related to a MailMessage
    /// </summary>
    public class MailMessage
    {
        
        /// <summary>
        /// An array because string.Split with a string separator takes a string array. Refers to
        /// the const below, which is allowed because a const is fixed at compile time.
        /// </summary>
        public static readonly string[] SUBJECT_SPLIT_SEPERATOR = new string[]{SUBJECT_SPLIT_SEPERATOR_STR};
        
        /// <summary>
        /// The subject is read as sender, alliance and display subject joined by this marker; for
        /// example "Bob :\t: Red :\t: Hi" splits into "Bob", "Red" and "Hi".
        /// </summary>
        public const string SUBJECT_SPLIT_SEPERATOR_STR         = ":\t:";
        
        
        /// <summary>
        /// Constructor that initializes the memeber variables of MailMessage to all the parametrs passed
        /// </summary>
        /// <param name='id'>
        /// Message id.
        /// </param>
        /// <param name='fromPlayerInfo'>
        /// From the player info.
        /// </param>
        /// <param name='toPlayerInfo'>
        /// To the player info.
        /// </param>
        /// <param name='subject'>
        /// Subject.
        /// </param>
        /// <param name='body'>
        /// Body.
        /// </param>
        /// <param name='isRead'>
        /// Is read.
        /// </param>
        /// <param name='createDate'>
        /// Create date.
        /// </param>
        /// <param name='tags'>
        /// Tags.
        /// </param>
        public MailMessage( string id, PlayerInfo fromPlayerInfo, PlayerInfo toPlayerInfo, string subject, 
                           string body, bool isRead, DateTime createDate, List<string> tags )
        {
            // All references are kept as given; nothing is copied or checked for null.
            this.id = id;
            this.fromPlayerInfo = fromPlayerInfo;
            this.toPlayerInfo = toPlayerInfo;
            this.subject = subject;
            this.body = body;
            this.isRead = isRead;
            this.createDate = createDate;
            this.tags = tags;
        }
        
        /// <summary>
        /// Default constructor for MailMessage
        /// </summary>
        public MailMessage()
        {
            //do nothing
        }
        
        /// <summary>
        /// Gets or sets the identifier for the Mail Message.
        /// </summary>
        /// <value>
        /// The identifier.
        /// </value>
        public string id
        {
            get; set;
        }
        
        /// <summary>
        /// Gets or sets from player info.
        /// </summary>
        /// <value>
        /// From player info.
        /// </value>
        public PlayerInfo fromPlayerInfo
        {
            get; set;
        }
        
        /// <summary>
        /// Gets or sets the information for the player to whom the message is sent.
        /// </summary>
        /// <value>
        /// To player info.
        /// </value>
        public PlayerInfo toPlayerInfo
        {
            get; set;
        }
        
        /// <summary>
        /// Gets or sets the subject of the message.
        /// </summary>
        /// <value>
        /// The subject.
        /// </value>
        public string subject
        {
            get; set;
        }
        
        /// <summary>
        /// Gets or sets the mail message body.
        /// </summary>
        /// <value>
        /// The body.
        /// </value>
        public string body
        {
            get; set;
        }
        
        /// <summary>
        /// Gets or sets whether the mail message is read or not.
        /// </summary>
        /// <value>
        /// <c>true</c> if isRead; otherwise, <c>false</c>.
        /// </value>
        public bool isRead
        {
            get; set;
        }

        /// <summary>
        /// Gets or sets the date when mail message was created.
        /// </summary>
        /// <value>
        /// The create date.
        /// </value>
        public DateTime createDate
        {
            get; set;
        }
        
        /// <summary>
        /// Gets or sets the tags for mail messages.
        /// </summary>
        /// <value>
        /// The tags.
        /// </value>
        public List<string> tags
        {
            get; set;
        }

        /// <summary>
        /// Provides a string representation of this object.  Useful for debugging
        /// and logging.
        /// </summary>
        /// <returns>
        /// A <see cref="String"/> that contains the string representation of this <see cref="MailMessage"/>.
        /// </returns>
        public override string ToString ()
        {
            // Starts empty so null tags print as nothing.
            string tagsString = string.Empty;
            if( null != tags )
            {
                foreach( string tag in tags )
                {
                    tagsString += tag + " ";
                }
            }
            
            // The player infos are put on their own lines after a newline so their own text layout
            // is kept. createDate uses the current culture's default DateTime format.
            string result = "    id: " + id +
                            "\n    fromPlayerInfo: \n" + fromPlayerInfo + 
                            "\n    toPlayerInfo: \n" + toPlayerInfo +
                            "\n    subject: " + subject +
                            "\n    body: " + body +
                            "\n    isRead: " + isRead +
                            "\n    createDate: " + createDate + 
                            "\n    tags: " + tagsString + 
                            "\n";
            
            return result;
        }

        /// <summary>
        /// Gets the subject to display.
        /// </summary>
        /// <returns>
        /// The subject to display.
        /// </returns>
        public string GetSubjectToDisplay()
        {
            // Subject must not be null, or Split throws. A limit of 3 keeps any further markers
            // inside the third part, so "A:\t:B:\t:C:\t:D" gives "C:\t:D" as the display subject.
            string[] results = subject.Split( SUBJECT_SPLIT_SEPERATOR, 3, StringSplitOptions.None );
            // With fewer than two markers the whole subject is returned unchanged.
            return ( results.Length > 2 ) ? subject.Split( SUBJECT_SPLIT_SEPERATOR, 3, StringSplitOptions.None)[2].Trim() : subject;
        }

        /// <summary>
        /// Gets the alliance to display.
        /// </summary>
        /// <returns>
        /// The alliance to display.
        /// </returns>
        public string GetAllianceToDisplay()
        {
            // Subject must not be null. The alliance is the second part and is empty when there is
            // no marker.
            string[] results = subject.Split( SUBJECT_SPLIT_SEPERATOR, 3, StringSplitOptions.None);
            // Trimmed so spaces around the marker are not shown.
            return ( results.Length > 1 ) ? subject.Split( SUBJECT_SPLIT_SEPERATOR, 3, StringSplitOptions.None)[1].Trim() : string.Empty;
        }

        /// <summary>
        /// Gets the sender to display.
        /// </summary>
        /// <returns>
        /// The sender to display.
        /// </returns>
        public string GetSenderToDisplay()
        {
            // Subject must not be null. Split always returns at least one part, so the first part
            // of the subject is what is returned.
            string[] results = subject.Split( SUBJECT_SPLIT_SEPERATOR, 3, StringSplitOptions.None);
            // The first part is trimmed; with no marker that is the whole subject.
            return ( results.Length > 0 ) 
                ? subject.Split( SUBJECT_SPLIT_SEPERATOR, 3, StringSplitOptions.None)[0].Trim() 
                : fromPlayerInfo.playerId;
        }
    }
}
