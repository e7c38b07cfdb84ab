using zenmetor.Telbeto;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Reply with attributes per requested group.
	/// </summary>
	public class GetGroupsAttributesResponse : AbstractTelbetoResponseMessage
{
	public GetGroupsAttributesResponse() {
	}
    
    /**a list of GroupAttributes objects, representing the group identifier and the requested 
     *  attribues for the requested groups*/
    public System.Collections.Generic.List<GroupAttributes> attributes
    {
        get;
        set;
    }

	public override string ToString() {
		string strAttributes = string.Empty;
		// A null list prints an empty section.
		if(null != attributes) {
		  foreach(GroupAttributes attribute in attributes) {
		     strAttributes += attribute + "\n";
		  }
		}
		string result = "GetGroupsAttributesResponse: "+
		    "\n  attributes: " + 
		    "\n" + strAttributes +
		    "\n  " + this.StatusToString();
		return result;
	}
}
}
