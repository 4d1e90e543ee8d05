/*
 * Generic XML-backed list of Items. The XML constructor reads every "item" child through FromNode
 * and keeps only those that return true, and Save writes each item back as a new "item" child
 * element.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml;



	public class ItemCollection<T> : ISaveableCollection where T : Item, new()
	{
		public List<T> m_items = new List<T>();
	
		public ItemCollection() { }
		
		public ItemCollection(XmlNode xml)
		{
			Parse(xml);
		}
		
		public List<T> Items { get { return m_items; }}
		
		public T GetItemByID(string id)
		{
			// Returns the first item whose ID equals id, or null when none matches.
			return m_items.Find(delegate (T item) { return item.ID.Equals(id); });
		}
		
		private void Parse(XmlNode xml)
		{
			m_items.Clear();
			
			XmlNodeList nodes = xml.SelectNodes("item");
			foreach (XmlNode node in nodes)
			{
				T newItem = new T();
				if (newItem.FromNode(node))
				{
					m_items.Add(newItem);
				}
			}
		}
		public void Save(XmlNode xml)
		{
			foreach (T item in m_items)
			{
				XmlElement newElement = xml.OwnerDocument.CreateElement("item");
				xml.AppendChild(newElement);
				item.ToNode(newElement);
			}
		}
	}
