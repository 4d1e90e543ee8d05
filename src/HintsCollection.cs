/*
 * Plain Item collection of hints parsed from the given XML node.
 */
using UnityEngine;
using System.Xml;

	public class HintsCollection : ItemCollection<Item>
	{
		public HintsCollection(XmlNode node) : base(node)
		{	}
	}
