using zenmetor.Telbeto;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Paged member attributes; this one uses pageNumber and pageSize, not pageIndex and
	/// memberSize.
	/// </summary>
	public class GetPaginatedGroupMemberAttributesRequest: AbstractTelbetoMessage
{
	public GetPaginatedGroupMemberAttributesRequest(string groupName, string groupType, 
		System.Collections.Generic.List<string> attributeNames, int pageNumber, int pageSize) { 
	  this.groupName = groupName;
            this.groupType = groupType;
	  this.attributeNames = attributeNames;
	  this.pageNumber = pageNumber;
	  this.pageSize = pageSize;
          // The five-argument form leaves passthrough null.
          passthrough = null;
	}

	public GetPaginatedGroupMemberAttributesRequest(string groupName, string groupType, 
		System.Collections.Generic.List<string> attributeNames, int pageNumber, int pageSize,
		string passthrough) { 
	  this.groupName = groupName;
            this.groupType = groupType;
	  this.attributeNames = attributeNames;
	  this.pageNumber = pageNumber;
	  this.pageSize = pageSize;
          this.passthrough = passthrough;
	}

	/// <summary>
	/// Parameterless form leaves the strings and list null and both page ints at 0.
	/// </summary>
	public GetPaginatedGroupMemberAttributesRequest() {
	}

    /**the name of the containing group*/
    public string groupName
    {
        get;
        set;
    }

    /**the type of group that the specified group belongs to*/
    public string groupType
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

    /**the page number to return*/
    public int pageNumber
    {
        get;
        set;
    }

    /**the page size to return*/
    public int pageSize
    {
        get;
        set;
    }

	public override string ToString() {
	  string strAttributeNames = string.Empty;
	  // A null attributeNames prints blank, though the property note says null asks for every
	  // name.
	  if(null != attributeNames) {
	    foreach(string name in attributeNames) {
	      strAttributeNames += name + " ";
	    }
	  }

		string result = "GetPaginatedGroupMemberAttributesRequest: " + 
		    "\n  groupName: " + groupName + 
		    "\n  groupType: " + groupType + 
		    "\n  attributeNames: " + strAttributeNames +
		    "\n  pageNumber: " + pageNumber +
		    "\n  pageSize: " + pageSize +
    		    "\n  passthrough: " + passthrough;

		return result;
	}
}
}
