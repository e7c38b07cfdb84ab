/*
 * Runs UIAnimations as a dependency graph of nodes, each holding animations, a start delay and the
 * nodes it waits for. Play stops every animation, resets all nodes to Waiting and enables the
 * component. Each Update then steps every node with Time.deltaTime. A node moves from Waiting to
 * Delaying once all its parents are Completed, then to Playing when its delay runs out (starting
 * its animations), then to Completed when none of its animations is playing, firing
 * onNodeComplete. The composer disables itself once every node is Completed. Nodes live both in
 * the serialized nodesList and in an id dictionary built on first access.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.UIAnimation
{
    public class UIAnimationComposer : MonoBehaviour
    {
        public bool runOnStart;
        public List<Node> nodesList = new List<Node>();
        private Dictionary<string, Node> _nodes;
        private bool _isPlaying;
        private static Action<Zenmetor.UIAnimation.UIAnimation> cbk;
        /// <summary>
        /// AddNextNode chains new nodes after this id; it is null until a node is added, and it is
        /// not updated when AddNode rejects a duplicate.
        /// </summary>
        private string _lastAddedNodeId;

        /// <summary>
        /// Built once from nodesList; duplicate ids in the list make Dictionary.Add throw, and
        /// later edits made directly to nodesList are not picked up.
        /// </summary>
        public Dictionary<string, Node> nodes
        {
            get
            {
                if (_nodes == null)
                {
                    _nodes = new Dictionary<string, Node>();
                    foreach (Node node in nodesList)
                        _nodes.Add(node.id, node);
                }
                return _nodes;
            }
        }

        public bool isPlaying
        {
            get
            {
                return _isPlaying && enabled;
            }
            protected set
            {
                enabled = _isPlaying = value;
            }
        }

        private void Awake()
        {
            if (!runOnStart)
                enabled = false;
        }

        private void Start()
        {
            if (runOnStart)
                Play();
        }

        /// <summary>
        /// A duplicate id is logged and the existing node is returned, with the new node's parents
        /// ignored. Parents are resolved at add time, so they must be added first; a null or
        /// unknown id adds a null parent entry, which Node.Update treats as already complete.
        /// </summary>
        public Node AddNode(Node node, string[] afterNodes)
        {
            if (nodes.ContainsKey(node.id))
            {
                Debug.LogError(string.Format("Node id: {0} already exists", node.id));
                return nodes[node.id];
            }
            if (afterNodes != null)
            {
                for (int index = 0; index < afterNodes.Length; ++index)
                {
                    Node parentNode = null;
                    string afterNode = afterNodes[index];
                    if (afterNode != null)
                    {
                        nodes.TryGetValue(afterNode, out parentNode);
                        if (parentNode == null)
                            Debug.LogWarning("Wrong node id: " + afterNode);
                    }
                    node.parentNodes.Add(parentNode);
                }
            }
            nodes.Add(node.id, node);
            nodesList.Add(node);
            _lastAddedNodeId = node.id;
            return node;
        }

        /// <summary>
        /// With no parents, the node starts delaying on the first Update after Play.
        /// </summary>
        public Node AddNode(string id, params UIAnimation[] animations)
        {
            return AddNode(id, (string[])null, animations);
        }

        public Node AddNode(string id, string[] afterNodes, params UIAnimation[] animations)
        {
            return AddNode(id, 0.0f, null, afterNodes, animations);
        }

        public Node AddNode(string id, string afterNode, params UIAnimation[] animations)
        {
            return AddNode(id, 0.0f, null, afterNode, animations);
        }

        public Node AddNode(string id, float delay, string[] afterNodes, params UIAnimation[] animations)
        {
            return AddNode(id, delay, null, afterNodes, animations);
        }

        public Node AddNode(string id, float delay, string afterNode, params UIAnimation[] animations)
        {
            return AddNode(id, delay, null, afterNode, animations);
        }

        public Node AddNode(string id, float delay, Action<string> onNodeComplete, string afterNode, params UIAnimation[] animations)
        {
            // A null afterNode becomes a single null parent entry, so the node does not wait.
            return AddNode(id, delay, onNodeComplete, new string[1]
            {
                afterNode
            }, animations);
        }

        public Node AddNode(string id, float delay, Action<string> onNodeComplete, string[] afterNodes, params UIAnimation[] animations)
        {
            return AddNode(new Node()
            {
                id = id,
                delay = delay,
                animations = animations,
                onNodeComplete = onNodeComplete
            }, afterNodes);
        }

        public Node AddNextNode(string id, params UIAnimation[] animations)
        {
            return AddNextNode(id, 0.0f, null, animations);
        }

        public Node AddNextNode(string id, float delay, params UIAnimation[] animations)
        {
            return AddNextNode(id, delay, null, animations);
        }

        public Node AddNextNode(string id, float delay, Action<string> onNodeComplete, params UIAnimation[] animations)
        {
            // Before any node has been added, the parent id is null, so the first node added this
            // way does not wait on anything.
            return AddNode(id, delay, onNodeComplete, new string[1]
            {
                _lastAddedNodeId
            }, animations);
        }

        /// <summary>
        /// Stopping a playing animation applies its final pose and runs its onFinish; node states
        /// are left as they are until the next Play.
        /// </summary>
        public void Stop()
        {
            using (Dictionary<string, Node>.Enumerator enumerator = nodes.GetEnumerator())
            {
                while (enumerator.MoveNext())
                    Array.ForEach(enumerator.Current.Value.animations, a => a.Stop());
            }
            isPlaying = false;
        }

        /// <summary>
        /// A call while running is ignored; animations are started later, in Update, as nodes
        /// become ready.
        /// </summary>
        public void Play()
        {
            if (isPlaying)
                return;
            // Stopping every animation first resets them; node states are reset as well.
            Stop();
            foreach (Node node in nodes.Values)
                node.Reset();
            isPlaying = true;
        }

        private void Update()
        {
            if (!isPlaying)
            {
                enabled = false;
            }
            else
            {
                bool allCompleted = true;
                using (Dictionary<string, Node>.Enumerator enumerator = nodes.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        Node node = enumerator.Current.Value;
                        // Nodes use scaled Time.deltaTime for their delays, regardless of each
                        // animation's ignoreTimeScale. A child stepped before its parent in this
                        // loop sees that parent's completion only on the next frame.
                        node.Update(Time.deltaTime);
                        if (!node.IsCompleted())
                            allCompleted = false;
                    }
                }
                if (!allCompleted)
                    return;
                isPlaying = false;
            }
        }

        [Serializable]
        public class Node
        {
            public string id;
            public List<Node> parentNodes = new List<Node>();
            public UIAnimation[] animations;
            public float delay;
            public Action<string> onNodeComplete;
            /// <summary>
            /// A new node starts in Waiting, the enum's first value, and _delay counts down from
            /// delay once the parents are done.
            /// </summary>
            private State _state;
            private float _delay;

            public void Reset()
            {
                _state = State.Waiting;
            }

            public bool IsCompleted()
            {
                return _state == State.Completed;
            }

            /// <summary>
            /// The three checks fall through, so one call can move a node several states. With
            /// delay 0, a node whose parents are done goes to Delaying, its delay drops below 0 and
            /// it starts playing in the same frame; because the test is strictly below zero, a
            /// delta of 0 leaves it in Delaying.
            /// </summary>
            public void Update(float dt)
            {
                if (_state == State.Waiting)
                {
                    bool parentsCompleted = true;
                    using (List<Node>.Enumerator enumerator = parentNodes.GetEnumerator())
                    {
                        while (enumerator.MoveNext())
                        {
                            Node current = enumerator.Current;
                            if (current != null && !current.IsCompleted())
                                parentsCompleted = false;
                        }
                    }
                    if (parentsCompleted)
                    {
                        _state = State.Delaying;
                        _delay = delay;
                    }
                }
                if (_state == State.Delaying)
                {
                    _delay -= dt;
                    if (_delay < 0.0)
                    {
                        _state = State.Playing;
                        Zenmetor.UIAnimation.UIAnimation[] startingAnimations = animations;
                        for (int index = 0; index < startingAnimations.Length; ++index)
                            startingAnimations[index].Play();
                    }
                }
                if (_state != State.Playing)
                    return;
                bool allCompleted = true;
                Zenmetor.UIAnimation.UIAnimation[] playingAnimations = animations;
                for (int index = 0; index < playingAnimations.Length; ++index)
                {
                    // Completion is judged by isPlaying, which also reads false for an animation
                    // whose component has been disabled.
                    if (playingAnimations[index].isPlaying)
                        allCompleted = false;
                }
                if (!allCompleted)
                    return;
                _state = State.Completed;
                if (onNodeComplete == null)
                    return;
                onNodeComplete(id);
            }

            private enum State
            {
                Waiting,
                Delaying,
                Playing,
                Completed,
            }
        }
    }
}
