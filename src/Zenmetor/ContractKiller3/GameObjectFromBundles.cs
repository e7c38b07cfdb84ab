/*
 * Holds an object that a content pack loads and instantiates asynchronously, with a loading
 * indicator and an optional placeholder shown around it. Init first clears whatever an earlier
 * call produced: it cancels the old operation, destroys the old object and removes the indicator.
 * It then attaches a success handler that parents the result under this transform, and an error
 * handler that shows the placeholder. The placeholder stays visible while loading, or when loading
 * produced nothing. OnDestroy runs the same clearing.
 */
using Zenmetor.AOps;
using Zenmetor.StringInterning;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class GameObjectFromBundles : MonoBehaviour
	{
		public Transform loadingIndicatorRoot;
		public GameObject placeholder;
		IFunc<GameObject> _op;
		GameObject _obj;
		LoadingIndicator _loading;

        public void Init(IFunc<GameObject> loadingOp)
        {
            Clear();
            if (loadingOp == null)
            {
                return;
            }

            _op = loadingOp;
            // An operation that has already finished gets no indicator, so the placeholder below
            // starts hidden.
            if (!loadingOp.isFinished)
            {
                _loading = LoadingIndicator.Create(loadingIndicatorRoot);
            }
            if (placeholder != null)
            {
                placeholder.SetActive(_loading != null);
            }

            loadingOp
                .Do(OnObjLoaded)
                .Catch()
                .On<System.Exception>(ex =>
                {
                    if (placeholder != null)
                    {
                        placeholder.SetActive(true);
                    }
                    RemoveLoadingIndicator();
                    return ex;
                })
                .Done();
        }

        public void Init(InternedString packId, string assetPath)
		{
            var loadingOp = Env.dlc.dlc.LoadAndInstantiate(packId, assetPath);
            Init(loadingOp);
        }

		void OnObjLoaded(IFunc<GameObject> op)
		{
			_obj = op.result;
			// A null result is not placed, and UpdatePlaceHolder then keeps the placeholder
			// visible.
			if (_obj != null)
			{
                Utils.PlaceUnderAndApplyLayer(_obj, transform);
			}
			RemoveLoadingIndicator();
		}

		void Clear()
		{
			if (_op != null)
			{
				_op.Cancel();
			}
			if (_obj != null)
			{
				Destroy(_obj);
				_obj = null;
			}
			RemoveLoadingIndicator();
		}

		void OnDestroy()
		{
			Clear();
		}

		void UpdatePlaceHolder()
		{
			if (placeholder != null)
			{
				// This is the same as _loading != null || _obj == null. For example, loading
				// finished with an object hides it, and loading finished with a null result shows
				// it.
				placeholder.SetActive(_loading != null || (_loading == null && _obj == null));
			}
		}
		
		void RemoveLoadingIndicator()
		{
			if (_loading != null)
			{
				_loading.Remove();
				_loading = null;
			}
			UpdatePlaceHolder();
		}
	}
}
