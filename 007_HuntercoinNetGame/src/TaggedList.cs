using System.Collections.Generic;
using System.Linq;

public sealed partial class TaggedList
{
	private List<TaggedList.Tag2> _tags;
	public TaggedList()
	{
		_tags = new List<TaggedList.Tag2>();
	}
	public void Add(TaggedList.Tag2 tag)
	{
		_tags.Add(tag);
	}
	public bool Remove(TaggedList.Tag2 tag)
	{
		return _tags.Remove(tag);
	}
	/// <summary>
	/// Removes only the first tag with that name; when none matches, Remove gets null and returns
	/// false.
	/// </summary>
	public bool RemoveByName(string name)
	{
		return _tags.Remove(_tags.Where(tag => tag.name == name).FirstOrDefault());
	}
	public List<TaggedList.Tag2> FindByValue(string value)
	{
		return _tags.Where(tag => tag.value == value).ToList();
	}
	/// <summary>
	/// Returns the live list, so changes by the caller alter this collection.
	/// </summary>
	public List<TaggedList.Tag2> GetAll()
	{
		return _tags;
	}
	public void Clear()
	{
		_tags.Clear();
	}
	public sealed class Tag2
	{
		public string name;
		public string value;
		public TaggedList.TagPayload payload;
		public Tag2(string name, string value, TaggedList.TagPayload payload)
		{
			this.name = name;
			this.payload = payload;
			this.value = value;
		}
	}
	/// <summary>
	/// A pending transaction's state; the troop report lists the tags in either state.
	/// </summary>
	public enum TagPayload
	{
		Blocked,
		Ignored
	}
}
