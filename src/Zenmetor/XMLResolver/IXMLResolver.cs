/*
 * Produces output values from input values according to a rules string.
 */
using System.Collections.Generic;

namespace Zenmetor.XMLResolver {
    public interface IXMLResolver {
        IDictionary<string, object> Resolve(IDictionary<string, object> inputValues, string rules);
    }
}
