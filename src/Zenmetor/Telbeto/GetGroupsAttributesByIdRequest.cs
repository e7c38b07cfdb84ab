/*
 * Asks for attribute values of groups picked by id rather than by name and type. Both constructors
 * store the two lists as given. The shorter one sets the inherited passthrough to null. ToString
 * writes the ids and the names space-separated on labelled lines.
 */
namespace zenmetor.Telbeto
{
	public class GetGroupsAttributesByIdRequest : AbstractTelbetoMessage
{
	public GetGroupsAttributesByIdRequest(System.Collections.Generic.List<string> groupIds, System.Collections.Generic.List<string> attributeNames) { 
	  this.groupIds = groupIds;
	  this.attributeNames = attributeNames;
          passthrough = null;
	}

	public GetGroupsAttributesByIdRequest(System.Collections.Generic.List<string> groupIds, System.Collections.Generic.List<string> attributeNames, string passthrough) { 
	  this.groupIds = groupIds;
	  this.attributeNames = attributeNames;
          this.passthrough = passthrough;
	}

    /**the groupIds of the groups whose attributes we want to retrieve*/
    public System.Collections.Generic.List<string> groupIds
    {
        get;
        set;
    }
    
    /**a list of attribute names whose values we desire to retrieve, if 
     *  null then use all attribute-names */
    public System.Collections.Generic.List<string> attributeNames
    {
        get;
        set;
    }

	public override string ToString() {
	  string strGroupIds = string.Empty;
	  // Null groupIds print as an empty value, and ["g1","g2"] prints as "g1 g2 " with a trailing
	  // space.
	  if(null != groupIds) {
	    foreach(string id in groupIds) {
	      strGroupIds += id + " ";
	    }
	  }
	  string strAttributeNames = string.Empty;
	  // A null attributeNames list, which the field comment reads as all names, shows here as an
	  // empty value.
	  if(null != attributeNames) {
	    foreach(string name in attributeNames) {
	      strAttributeNames += name + " ";
	    }
	  }
		string result = "GetGroupsAttributesByIdRequest: " + 
		    "\n  groupIds: " + strGroupIds + 
		    "\n  attributeNames: " + strAttributeNames +
		    "\n  passthrough: " + passthrough;

		return result;
	}
}
}
