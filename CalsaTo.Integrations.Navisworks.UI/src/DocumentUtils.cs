/*
 * Finds model items in the active Navisworks document through the Search API and reads their IFC
 * identity. Each search starts from a selection (the whole document or a given collection), covers
 * descendants and self without pruning below matches, and returns the matches as a
 * ModelItemCollection. Spaces are recognised in three ways: an Element IfcClass of IfcSpace, or an
 * Item Type of Rooms or Spaces, and GetSpaces, GetNonSpaces and IsSpace all use these markers.
 * Lookup by IFC GUID first converts to instance GUIDs and searches the Item GUID property, then
 * searches the Element IfcGUID property only among items not yet found, and merges both results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CalsaTo.Integrations.Common;
using Autodesk.Navisworks.Api;

namespace CalsaTo.Integrations.Navisworks.UI
{
	public class DocumentUtils
	{
		/// <summary>
		/// Category and property display names as they appear in the item properties; the searches
		/// and IsSpace compare against these strings.
		/// </summary>
		private const string ElementCategoryDisplayName = "Element";
		private const string IfcGUIDPropertyDisplayName = "IfcGUID";
		private const string ItemCategoryDisplayName = "Item";
		private const string GUIDPropertyDisplayName = "GUID";

		private const string IfcClassPropertyDisplayName = "IfcClass";
		private const string TypePropertyDisplayName = "Type";
		private const string IfcSpace = "IfcSpace";
		private const string Rooms = "Rooms";
		private const string Spaces = "Spaces";

		/// <summary>
		/// Prefers a stored Element/IfcGUID property and falls back to converting the item's
		/// InstanceGuid with IfcGuidConverter when that property is absent.
		/// </summary>
		public string GetModelItemIfcGuid(ModelItem modelItem)
		{
			string ifcGuid = FindModelItemIfcGuid(modelItem);
			if (ifcGuid != null)
			{
				return ifcGuid;
			}
			return IfcGuidConverter.ToIfcGuid(modelItem.InstanceGuid);
		}

		/// <summary>
		/// Returns the display string of the Element category's IfcGUID property, or null when the
		/// category or the property is missing; GetModelItemIfcGuid treats null as "not stored".
		/// </summary>
		public string FindModelItemIfcGuid(ModelItem modelItem)
		{
			var element = modelItem.PropertyCategories.FindCategoryByDisplayName(ElementCategoryDisplayName);
			if (element is not null)
			{
				DataProperty prop = element.Properties.FindPropertyByDisplayName(IfcGUIDPropertyDisplayName);
				if (prop != null)
				{
					return prop.Value.ToDisplayString();
				}
			}
			return null;
		}

		/// <summary>
		/// Three condition groups are added; all conditions in a group must hold, and an item is
		/// returned if it satisfies any one group. Each group also requires the Item GUID property,
		/// so only items with an instance GUID are returned.
		/// </summary>
		public ModelItemCollection GetSpaces(bool reportProgress)
		{
			using (var search = new Search())
			{
				search.Selection.SelectAll();
				search.Locations = SearchLocations.DescendantsAndSelf;
				// With PruneBelowMatch off the search keeps going inside matched items, so nested
				// items that also match are returned too.
				search.PruneBelowMatch = false;

				// search IfcSpaces
				var ifcSpacesSearch = new List<SearchCondition>()
				{
					SearchCondition.HasPropertyByName(PropertyCategoryNames.Item, DataPropertyNames.ItemGuid),

					SearchCondition.HasPropertyByDisplayName(ElementCategoryDisplayName, IfcClassPropertyDisplayName),
					SearchCondition.HasPropertyByDisplayName(ElementCategoryDisplayName, IfcClassPropertyDisplayName).EqualValue(VariantData.FromDisplayString(IfcSpace))
				};
				search.SearchConditions.AddGroup(ifcSpacesSearch);

				// search Roms
				var roomSearch = new List<SearchCondition>()
				{
					SearchCondition.HasPropertyByName(PropertyCategoryNames.Item, DataPropertyNames.ItemGuid),
					SearchCondition.HasPropertyByDisplayName(ItemCategoryDisplayName, TypePropertyDisplayName),
					SearchCondition.HasPropertyByDisplayName(ItemCategoryDisplayName, TypePropertyDisplayName).EqualValue(VariantData.FromDisplayString(Rooms))
				};
				search.SearchConditions.AddGroup(roomSearch);

				// search Spaces
				var spacesSearch = new List<SearchCondition>()
				{
					SearchCondition.HasPropertyByName(PropertyCategoryNames.Item, DataPropertyNames.ItemGuid),
					SearchCondition.HasPropertyByDisplayName(ItemCategoryDisplayName, TypePropertyDisplayName),
					SearchCondition.HasPropertyByDisplayName(ItemCategoryDisplayName, TypePropertyDisplayName).EqualValue(VariantData.FromDisplayString(Spaces))
				};
				search.SearchConditions.AddGroup(spacesSearch);

				// reportProgress is handed to FindAll to choose whether Navisworks shows progress
				// during the search.
				var result = search.FindAll(Autodesk.Navisworks.Api.Application.ActiveDocument, reportProgress);
				return result;
			}
		}

		/// <summary>
		/// Conditions added one by one must all hold together: an Item GUID is required, and each
		/// negated equality excludes one of the three space markers used by GetSpaces.
		/// </summary>
		public ModelItemCollection GetNonSpaces(bool reportProgress)
		{
			using (var search = new Search())
			{
				search.Selection.SelectAll();
				search.Locations = SearchLocations.DescendantsAndSelf;
				search.PruneBelowMatch = false;
				search.SearchConditions.Add(SearchCondition.HasPropertyByName(PropertyCategoryNames.Item, DataPropertyNames.ItemGuid));

				// not IfcSpaces
				search.SearchConditions.Add(SearchCondition
					.HasPropertyByDisplayName(ElementCategoryDisplayName, IfcClassPropertyDisplayName)
					.EqualValue(VariantData.FromDisplayString(IfcSpace)).Negate());

				// not Roms
				search.SearchConditions.Add(SearchCondition
					.HasPropertyByDisplayName(ItemCategoryDisplayName, TypePropertyDisplayName)
					.EqualValue(VariantData.FromDisplayString(Rooms)).Negate());

				// not Spaces
				search.SearchConditions.Add(SearchCondition
					.HasPropertyByDisplayName(ItemCategoryDisplayName, TypePropertyDisplayName)
					.EqualValue(VariantData.FromDisplayString(Spaces)).Negate());

				var result = search.FindAll(Autodesk.Navisworks.Api.Application.ActiveDocument, reportProgress);
				return result;
			}
		}

		/// <summary>
		/// The null-conditional chains yield null when a category or property is missing, and null
		/// equals none of the three markers, so such an item is not a space. Example: Type "Rooms"
		/// returns true even when no IfcClass exists.
		/// </summary>
		public bool IsSpace(ModelItem modelItem)
		{
			string typeFromProp = modelItem.PropertyCategories
				.FindCategoryByDisplayName(ItemCategoryDisplayName)?.Properties?
				.FindPropertyByDisplayName(TypePropertyDisplayName)?.Value.ToDisplayString();

			string ifcClassFromProp = modelItem.PropertyCategories
				.FindCategoryByDisplayName(ElementCategoryDisplayName)?.Properties?
				.FindPropertyByDisplayName(IfcClassPropertyDisplayName)?.Value.ToDisplayString();

			if (typeFromProp == Rooms || typeFromProp == Spaces || ifcClassFromProp == IfcSpace)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// A null or empty list returns an empty collection without searching; otherwise the IFC
		/// GUIDs are deduplicated and converted to instance GUIDs for a first search on Item GUID.
		/// </summary>
		public ModelItemCollection GetModelItemsByIfcGuidUsingSearchApi(List<string> modelItemIfcGuid, bool reportProgress)
		{
			if (modelItemIfcGuid == null || modelItemIfcGuid.Count == 0)
			{
				return new ModelItemCollection();
			}
			var modelItemIfcGuids = modelItemIfcGuid.Distinct().ToHashSet();
			
			var modelItemInstanceGuids = modelItemIfcGuids.Select(IfcGuidConverter.FromIfcGUID).ToHashSet();
			var findByInstanceGuids = GetModelItemsByInstanceGuid(modelItemInstanceGuids, null, reportProgress);
			
			// The copy is inverted against the active document, leaving every item the first
			// search did not find; the IfcGUID search starts from that set so found items are not
			// matched twice, and the using block disposes the copy.
			using (var findInverted = new ModelItemCollection(findByInstanceGuids))
			{
				findInverted.Invert(Autodesk.Navisworks.Api.Application.ActiveDocument);
				ModelItemCollection findByIfcGuids = GetModelItemsByIfcGuid(modelItemIfcGuids, findInverted);
				
				// The result is the first search's collection with the IfcGUID matches appended,
				// returned to the caller.
				findByInstanceGuids.AddRange(findByIfcGuids);
				return findByInstanceGuids;
			}
		}
		
		/// <summary>
		/// Searches only the Item GUID property; duplicates are removed before one condition group
		/// per GUID is built.
		/// </summary>
		public ModelItemCollection GetModelItemsByGuidUsingSearchApi(List<Guid> modelItemGuids, bool reportProgress)
		{
			if (modelItemGuids == null || modelItemGuids.Count == 0)
			{
				return new ModelItemCollection();
			}
			var modelItemInstanceGuids = modelItemGuids.Distinct().ToHashSet();
			var items = GetModelItemsByInstanceGuid(modelItemInstanceGuids, null, reportProgress);
			return items;
		}
		
		/// <summary>
		/// One group per IFC GUID, each requiring the Element IfcGUID property to exist and equal
		/// that string; an item matching any group is returned. Progress is always reported here,
		/// whatever the caller passed elsewhere.
		/// </summary>
		private ModelItemCollection GetModelItemsByIfcGuid(HashSet<string> modelItemIfcGuids, ModelItemCollection startCollection)
		{
			if (modelItemIfcGuids == null || modelItemIfcGuids.Count == 0)
			{
				return new ModelItemCollection();
			}

			using (var search = new Search())
			{
				// A null start collection means the whole document is searched.
				if (startCollection != null)
				{
					search.Selection.CopyFrom(startCollection);
				}
				else
				{
					search.Selection.SelectAll();
				}

				search.Locations = SearchLocations.DescendantsAndSelf;
				search.PruneBelowMatch = false;
				foreach (string ifcGuid in modelItemIfcGuids)
				{
					search.SearchConditions.AddGroup(new List<SearchCondition>()
					{
						SearchCondition.HasPropertyByDisplayName(ElementCategoryDisplayName, IfcGUIDPropertyDisplayName),
						SearchCondition.HasPropertyByDisplayName(ElementCategoryDisplayName, IfcGUIDPropertyDisplayName).EqualValue(VariantData.FromDisplayString(ifcGuid))
					});
				}
				var result = search.FindAll(Autodesk.Navisworks.Api.Application.ActiveDocument, true);
				return result;
			}
		}

		/// <summary>
		/// Each GUID becomes its own single-condition group comparing the Item GUID display string
		/// with Guid.ToString(), which gives the 8-4-4-4-12 hyphenated hex form.
		/// </summary>
		private ModelItemCollection GetModelItemsByInstanceGuid(HashSet<Guid> modelItemInstanceGuids, ModelItemCollection startCollection, bool reportProgress)
		{
			if (modelItemInstanceGuids == null || modelItemInstanceGuids.Count == 0)
			{
				return new ModelItemCollection();
			}

			using (var search = new Search())
			{
				if (startCollection != null)
				{
					search.Selection.CopyFrom(startCollection);
				}
				else
				{
					search.Selection.SelectAll();
				}

				search.Locations = SearchLocations.DescendantsAndSelf;
				search.PruneBelowMatch = false;
				foreach (var instanceGuid in modelItemInstanceGuids)
				{
					search.SearchConditions.AddGroup(new List<SearchCondition>()
					{
						SearchCondition.HasPropertyByDisplayName(ItemCategoryDisplayName, GUIDPropertyDisplayName).EqualValue(VariantData.FromDisplayString(instanceGuid.ToString()))
					});
				}
				var result = search.FindAll(Autodesk.Navisworks.Api.Application.ActiveDocument, reportProgress);
				return result;
			}
		}

		/// <summary>
		/// Get every ModelItem in open document and filter out nodes without InstanceGuid.
		/// </summary>
		/// <returns>The collection contains all nodes with valid InstanceGuid</returns>
		public ModelItemCollection GetElementsWithInstanceGuid(bool reportProgress)
		{
			return GetElementsWithInstanceGuid(null, reportProgress);
		}

		/// <summary>
		/// A null startNodes means the whole document; otherwise the given nodes and all their
		/// descendants are searched, and those having the Item GUID property are returned.
		/// </summary>
		public ModelItemCollection GetElementsWithInstanceGuid(ModelItemCollection startNodes, bool reportProgress)
		{
			using (var search = new Search())
			{
				if (startNodes == null)
				{
					search.Selection.SelectAll();
				}
				else
				{
					search.Selection.CopyFrom(startNodes);
				}

				search.Locations = SearchLocations.DescendantsAndSelf;
				search.PruneBelowMatch = false;
				var itemGuidCondition = SearchCondition.HasPropertyByName(PropertyCategoryNames.Item, DataPropertyNames.ItemGuid);
				search.SearchConditions.Add(itemGuidCondition);

				var result = search.FindAll(Autodesk.Navisworks.Api.Application.ActiveDocument, reportProgress);
				return result;
			}
		}

		/// <summary>
		/// The counting methods dispose the searched collection once Count is read, so only the
		/// number leaves the method.
		/// </summary>
		public int GetElementsWithInstanceGuidCount()
		{
			using (ModelItemCollection result = GetElementsWithInstanceGuid(false))
			{
				return result.Count;
			}
		}

		/// <summary>
		/// Counts items with an Item GUID at or below hidden nodes; reportProgress is passed to
		/// both searches.
		/// </summary>
		public int GetHiddenElementsWithInstanceGuidCount(bool reportProgress)
		{
			using (ModelItemCollection result = GetElementsWithInstanceGuid(GetHiddenNodes(reportProgress), reportProgress))
			{
				return result.Count;
			}
		}

		public int GetSelectedElementsWithInstanceGuidCount(bool reportProgress)
		{
			// Starts from the document's current selection, so descendants of selected items are
			// counted as well.
			ModelItemCollection currentSelection = Autodesk.Navisworks.Api.Application.ActiveDocument.CurrentSelection.SelectedItems;
			using (ModelItemCollection result = GetElementsWithInstanceGuid(currentSelection, reportProgress))
			{
				return result.Count;
			}
		}

		/// <summary>
		/// Matches items whose Item Hidden property is true; unlike the other searches it leaves
		/// PruneBelowMatch at its default.
		/// </summary>
		public ModelItemCollection GetHiddenNodes(bool reportProgress)
		{
			using (var search = new Search())
			{
				search.Selection.SelectAll();
				search.Locations = SearchLocations.DescendantsAndSelf;
				var itemVisibilityCondition = SearchCondition.HasPropertyByName(PropertyCategoryNames.Item, DataPropertyNames.ItemHidden)
					.EqualValue(VariantData.FromBoolean(true));
				search.SearchConditions.Add(itemVisibilityCondition);

				var result = search.FindAll(Autodesk.Navisworks.Api.Application.ActiveDocument, reportProgress);
				return result;
			}
		}
	}
}
