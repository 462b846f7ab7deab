/*
 * Wraps a list of name/value tags, each with a TagPayload, keeping insertion order and allowing
 * duplicates.
 */
using System.Collections.Generic;
using System.Linq;

public sealed partial class TaggedList
{
	private List<TaggedList.Tag> _tags;
	public TaggedList()
	{
		_tags = new List<TaggedList.Tag>();
	}
	public void Add(TaggedList.Tag tag)
	{
		_tags.Add(tag);
	}
	public bool Remove(TaggedList.Tag tag)
	{
		return _tags.Remove(tag);
	}
	public bool RemoveByName(string name)
	{
		// Removes only the first tag with that name.
		return _tags.Remove(_tags.Where(tag => tag.name == name).FirstOrDefault());
	}
	public List<TaggedList.Tag> FindByValue(string value)
	{
		// Returns a new list of every tag whose value matches.
		return _tags.Where(tag => tag.value == value).ToList();
	}
	public List<TaggedList.Tag> GetAll()
	{
		// Returns the live inner list, so changes made through it affect this instance.
		return _tags;
	}
	public void Clear()
	{
		_tags.Clear();
	}
	public sealed class Tag
	{
		public string name;
		public string value;
		public TaggedList.TagPayload payload;
		public Tag(string name, string value, TaggedList.TagPayload payload)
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
