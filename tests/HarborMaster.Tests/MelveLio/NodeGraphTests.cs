/*
 * Tests the node graph container by reading nodes and links from XML test files, using test
 * contact types registered under factory names. The tests then check the resulting nodes, the
 * links and how values pass between them. Graph adds the root's "nodes" children first and its
 * "links" children second. Values move only when a node's Update runs its input contacts, and each
 * input copies the value from the start contact of its links.
 */
using Dralavia.Xml;
using Xunit;

namespace HarborMaster.Tests.MelveLio
{
    public class NodeGraphTests : MelveLioTest
    {
        /// <summary>A value contact as a game defines them: an input takes the value of its link's start.</summary>
        public class ValueContact<T> : CGenericNodeContact<T>
        {
            public T Value;
            public override void Update()
            {
                foreach (CNodeLink link in Connections)
                {
                    // Only inputs copy, so an output's links are skipped, and with several links
                    // the value of the last one wins. The cast requires the link to start at a
                    // contact of the same ValueContact<T> type.
                    if (ContactType == ContactTypeEnum.Input) Value = ((ValueContact<T>)link.StartContact).Value;
                }
            }
        }
        /// <summary>
        /// These are the factory names under which these contact types are found when a graph is
        /// read from XML.
        /// </summary>
        [ContactFactory("Test Int Contact")] public class IntContact : ValueContact<int> { }
        [ContactFactory("Test Text Contact")] public class TextContact : ValueContact<string> { }

        public class ValueNode : CNode
        {
            public override void Update()
            {
                foreach (CNodeContact input in InputNodes) input.Update();
            }
        }

        /// <summary>Saves and loads links by factory name, as a game's container does.</summary>
        public class Graph : CNodeContainer
        {
            public override bool UseReflection { get { return false; } }

            public void Load(string _Path)
            {
                XmlNode root = XmlHelper.LoadXml(_Path).DocumentElement;
                // Nodes are read before links so that each link's end nodes are already in the
                // container when the link is added.
                foreach (XmlNode node in root.ChildNodes.GetNamedItem("nodes").ChildNodes) AddNode(CreateNodeFromXML(node));
                foreach (XmlNode link in root.ChildNodes.GetNamedItem("links").ChildNodes) AddLink(CreateNodeLinkFromXML(link));
            }
        }

        [Fact]
        public void GraphReadFromXmlPassesValuesAlongItsLinks()
        {
            Graph graph = new Graph();
            graph.Load("Data/test_graph.xml");

            // Nodes can be found by name or by numeric id: node 1 is Source and node 2 is the
            // sink, as the GetLink call below confirms.
            CNode source = graph.GetNode("Source"), sink = graph.GetNode(2);
            Assert.Equal(2, graph.Nodes.Count);
            Assert.IsType<IntContact>(sink.GetInput("In"));
            Assert.IsType<TextContact>(sink.GetInput("Label"));
            CNodeLink link = Assert.Single(graph.Links);
            Assert.Same(link, graph.GetLink(1, "Value", 2, "In"));

            ((IntContact)source.GetOutput("Value")).Value = 42;
            // Updating the sink pulls 42 from the source's output across the one link into its In
            // input.
            sink.Update();
            Assert.Equal(42, ((IntContact)sink.GetInput("In")).Value);
        }

        [Fact]
        public void AGraphLoadsPastANodeItCannotBuildAndALinkOfAnUnknownFactoryName()
        {
            Graph graph = new Graph();
            // This file holds a node the container cannot build and a link with an unknown factory
            // name. Both are dropped, and loading still yields two nodes and the one valid link.
            graph.Load("Data/test_graph_lost_parts.xml");

            Assert.Equal(2, graph.Nodes.Count);
            CNodeLink link = Assert.Single(graph.Links);
            Assert.Same(link, graph.GetLink(1, "Value", 2, "In"));
        }

        [Fact]
        public void LinksIntoAnOccupiedInputOrBetweenOtherTypesAreRefused()
        {
            Graph graph = new Graph();
            graph.Load("Data/test_graph.xml");
            CNode source = graph.GetNode(1), sink = graph.GetNode(2);

            CNodeLink second = new CNodeLink();
            second.Initialize(source.GetOutput("Value"), sink.GetInput("In"));
            CNodeLink mismatch = new CNodeLink();
            mismatch.Initialize(source.GetOutput("Value"), sink.GetInput("Label"));

            // AddLink returns false for a second link into In, which already has one, and for
            // Value into Label, whose contact type differs. In both cases the graph keeps its
            // single link.
            Assert.False(graph.AddLink(second));
            Assert.False(graph.AddLink(mismatch));
            Assert.Single(graph.Links);
        }
    }
}
