/*
 * Gets, inserts and updates node data by node name; updates also take an a_clearCommand flag.
 */
namespace RentaRel.Framework.Environment.Configuration {
	public interface IEnvNodeRegistry {
		EnvNode.NodeData GetNodeData(string a_nodeName);

		void InsertNodeData(string a_nodeName, EnvNode.NodeData a_nodeData);

		void UpdateNodeData(string a_nodeName, EnvNode.NodeData a_nodeData, bool a_clearCommand);
	}
}
