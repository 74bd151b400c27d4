/*
 * Runs the interactive AutoCAD selection loops that read ventilation data from picked drawing
 * objects and pass it into plugin models. Each selection method calls ACADUtils.SelectObjects
 * repeatedly until the user presses Enter or a usable pick is made. It then reads part attributes
 * through the shared MagiComUtils instance and writes the results into an AHU, a device or a
 * DuctData. AHU selection maps a picked entity to its package main part and deserializes that
 * part's stored construction string, and it may also load a linked AHU. The duct readers either
 * add per-system airflow and pressure drop to an AirSides object or capture one duct or bend's
 * size, airflow and sound. Attribute read failures are rethrown as ApplicationException with a
 * message asking the user to run the duct flow summation first.
 */
using System;
using System.Collections.Generic;
using BelviLix.Plugins.AutoCAD;
using BelviLix.Plugins.AutoCAD.Utils;
using Autodesk.AutoCAD.ApplicationServices;
using BelviLix.Plugins.Models.AHU;
using BelviLix.Plugins.MagiCOM;
using BelviLix.Plugins.Models;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using MagiDefines;
using BelviLix.Plugins.AutoCAD.AHU;

namespace BelviLix.Plugins.AutoCAD
{
	using Application = Autodesk.AutoCAD.ApplicationServices.Application;

	/// <summary>
	/// Holds only static methods and no fields, so every call starts from fresh local accumulators.
	/// </summary>
	public class BelviLixMgr
	{

		/// <summary>
		/// Loops until a stored BelviLix part is picked or Enter is pressed, and returns an empty
		/// list on Enter. The list can hold two entries: the AHU named by RelatedAhusHandle is
		/// added before the picked one, so the picked object is always last. With only_unit set, a
		/// component pick is handled as a full unit with its children. With viewOnly set, a failed
		/// attribute load returns what has been read so far instead of rethrowing.
		/// </summary>
		static public List<BaseBelviLixAhu> SelectBelviLixAhuOrComponent(string prompt, bool only_unit, CustomerData customerData, bool viewOnly = false, bool separateInletAndOutlet = false)
		{
			var belviLixAhus = new List<BaseBelviLixAhu>();
			BaseBelviLixAhu selectedAhu = null;

			while (selectedAhu == null)
			{
				SelectObjectsRetVal selectRetVal = 0;

				// The prompt is prefixed with the application name and a colon.
				AcadHandlesList selectedHandles = ACADUtils.SelectObjects(customerData.ApplicationName + ": " + prompt, out selectRetVal);

				// Enter ends the loop with nothing added, so the method returns an empty list.
				if (selectRetVal == SelectObjectsRetVal.RETURN)
				{
					break;
				}

				else if (selectRetVal == SelectObjectsRetVal.OK && selectedHandles.Count > 0)
				{
					// Only the first selected handle is used. It is mapped to the package main
					// part, so picking any piece of an AHU reads the same stored data.
					string ahuPartMainPartHandle = MagiComUtils.GetMagiComUtilsInstance().GetPackageMainPart(selectedHandles[0]);

					string constructionString = BaseBelviLixAhu.ReadAhu(ahuPartMainPartHandle, customerData);
					// A null or empty string means the object carries no stored construction data.
					// The alert branch runs and the loop prompts again.
					if (constructionString != null && constructionString.Length > 0)
					{
						// The string is first parsed as a full unit so that IsComponent can be
						// checked before the concrete type is chosen.
						BelviLixAhu belviLixAhu = BelviLixAhu.CreateAhu(constructionString);
						belviLixAhu.Handle = ahuPartMainPartHandle;
						if (belviLixAhu.IsComponent && !only_unit)
						{
							// A component is rebuilt from the same string as BelviLixAhuComponent,
							// and it keeps the main-part handle.
							selectedAhu = BelviLixAhuComponent.CreateAhu(constructionString);
							selectedAhu.Handle = ahuPartMainPartHandle;
						}
						// Caller customer data is used only when the stored object has no
						// application name, so stored values otherwise win.
						if (string.IsNullOrEmpty(belviLixAhu.CustomerData.ApplicationName))
							belviLixAhu.CustomerData = customerData;
						if (belviLixAhu.IsComponent && selectedAhu != null && string.IsNullOrEmpty(selectedAhu.CustomerData.ApplicationName))
							selectedAhu.CustomerData = customerData;

						// A plain unit, or any part when only_unit is set, becomes the result
						// after its child components are read.
						if (!belviLixAhu.IsComponent || only_unit)
						{
							belviLixAhu.ReadChildComponents();
							selectedAhu = belviLixAhu;
						}

						// If no object was produced, the loop condition still holds and the user
						// is prompted again.
						if (selectedAhu == null)
							continue;

						MagiComUtils magiComUtilsInstance = MagiComUtils.GetMagiComUtilsInstance();

						// Attributes, connection data, offset and the linked AHU are read only
						// when this check passes. Otherwise the AHU is returned with just its
						// stored data.
						if (magiComUtilsInstance != null && magiComUtilsInstance.IsBelviLixLoaded(20130400, true))
						{
							try
							{
								selectedAhu.LoadBelviLixAttributes();
							}
							catch (ApplicationException ex)
							{
								// In view-only mode the partly loaded AHU is returned on its own,
								// with no linked AHU.
								if (viewOnly)
								{
									belviLixAhus.Add(selectedAhu);
									return belviLixAhus;
								}
								throw ex;
							}
							// Connection data is read only for units, not for components.
							if (!selectedAhu.IsComponent)
								selectedAhu.GetDataFromConnections(separateInletAndOutlet);
							selectedAhu.GetOffset();

							// RelatedAhusHandle points to a paired AHU. The pair's back-link is
							// set to the selected handle so each refers to the other.
							if (!string.IsNullOrEmpty(selectedAhu.RelatedAhusHandle))
							{
								string constStr = BaseBelviLixAhu.ReadAhu(selectedAhu.RelatedAhusHandle, customerData);
								if (constStr != null && constStr.Length > 0)
								{
									BelviLixAhu matchingAhu = BelviLixAhu.CreateAhu(constStr);
									matchingAhu.Handle = selectedAhu.RelatedAhusHandle;
									matchingAhu.ReadChildComponents();
									// Unlike the selected AHU, the paired AHU always gets the
									// caller's customer data.
									matchingAhu.CustomerData = customerData;
									matchingAhu.RelatedAhusHandle = selectedAhu.Handle;

									try
									{
										matchingAhu.LoadBelviLixAttributes();
									}
									catch (ApplicationException ex)
									{
										// Both AHUs are returned in view-only mode, the paired one
										// first, even though its attributes failed to load.
										if (viewOnly)
										{
											belviLixAhus.Add(matchingAhu);
											belviLixAhus.Add(selectedAhu);
											return belviLixAhus;
										}
										throw ex;
									}

									matchingAhu.GetDataFromConnections(separateInletAndOutlet);
									belviLixAhus.Add(matchingAhu);
								}
							}
						}
						// Added after any paired AHU, then the loop exits.
						belviLixAhus.Add(selectedAhu);
						break;
					}
					else
					{
						// The pick was not a stored BelviLix part. The user is alerted and the
						// loop prompts again.
						Application.ShowAlertDialog("Selected object is not " + customerData.Customer + " part. Please, point out one of " + customerData.Customer + " part.");
					}
				}
			}

			return belviLixAhus;
		}


		/// <summary>
		/// Gathers system data over several selection rounds into one AirSides. Each round adds
		/// only systems not yet recorded. It returns true once selection ends, after passing the
		/// collected data to the AHU.
		/// </summary>
		static public bool GetAirFlowsAndPressureDrops(string prompt, PluginAhu ahu, CustomerData customerData, bool separateInletAndOutlet)
		{
			AirSides airSides = new AirSides();

			while (true)
			{
				SelectObjectsRetVal selectRetVal = 0;

				AcadHandlesList selectedHandles = ACADUtils.SelectObjects(customerData.ApplicationName + " " + prompt, out selectRetVal);

				// Because && binds tighter than ||, a single Enter always finishes. A double Enter
				// finishes only after both a supply and an extract system have been found, and
				// otherwise the loop prompts again.
				if (selectRetVal == SelectObjectsRetVal.RETURN ||
					selectRetVal == SelectObjectsRetVal.DOUBLERETURN &&
					airSides.SupplyAirSide.SystemFound(EWA_SystemType.EWAST_SUPPLY) &&
					airSides.ExtractAirSide.SystemFound(EWA_SystemType.EWAST_EXTRACT))
				{
					break;
				}

				else if (selectRetVal == SelectObjectsRetVal.OK)
				{
					if (selectedHandles.Count >= 0)
					{
						// airSides lives across rounds, so picks from earlier rounds are kept and
						// their systems are skipped later.
						GetDataFromACADObjects(selectedHandles, ref airSides);

					}
				}
			}
			// May be reached with an empty AirSides if Enter is pressed before any pick.
			ahu.SetConfiguratorInputValues(airSides, separateInletAndOutlet);
			return true;
		}

		/// <summary>
		/// Uses the same loop and exit rule as GetAirFlowsAndPressureDrops. The prompt is not
		/// prefixed, and the helper also accepts elbows and typed straight ducts.
		/// </summary>
		public static void GetAirFlowsAndPressuresFromDuctsIncludeBends(string prompt, PluginAhu ahu, CustomerData customerData, bool separateInletAndOutlet)
		{
			AirSides airSides = new AirSides();

			while (true)
			{
				SelectObjectsRetVal selectRetVal = 0;

				AcadHandlesList selectedHandles = ACADUtils.SelectObjects(prompt, out selectRetVal);

				if (selectRetVal == SelectObjectsRetVal.RETURN ||
					selectRetVal == SelectObjectsRetVal.DOUBLERETURN &&
					airSides.SupplyAirSide.SystemFound(EWA_SystemType.EWAST_SUPPLY) &&
					airSides.ExtractAirSide.SystemFound(EWA_SystemType.EWAST_EXTRACT))
				{
					break;
				}

				else if (selectRetVal == SelectObjectsRetVal.OK)
				{
					if (selectedHandles.Count >= 0)
					{
						GetDataFromACADObjectsIncludeBends(selectedHandles, ref airSides);

					}
				}
			}
			ahu.SetConfiguratorInputValues(airSides, separateInletAndOutlet);
		}

		/// <summary>
		/// Reads the JSON text stored in the handle's xrecord under the customer's application and
		/// variable names, and deserializes it as T. Returns default(T) when the stored text is
		/// empty.
		/// </summary>
		public static T GetAhuObjectByHandle<T>(String handle, CustomerData customerData)
		{
			T ahu = default(T);
			string constructionString = XDataUtils.GetXrecord(handle, customerData.XRecordApplicationName, customerData.XRecordVariableName);

			if (constructionString.Length > 0)
			{
				ahu = JSonSerializeUtils.DeserializeObject<T>(constructionString);
			}
			return ahu;
		}

		/// <summary>
		/// Returns ductwork systems followed by heating systems, or an empty list when the load
		/// check fails.
		/// </summary>
		public static List<BelviLixProjectSystem> GetBelviLixSystems()
		{
			List<BelviLixProjectSystem> systems = new List<BelviLixProjectSystem>();
			MagiComUtils iMagiComUtils = MagiComUtils.GetMagiComUtilsInstance();

			if (iMagiComUtils.IsBelviLixLoaded(20130400, true))
			{
				systems = iMagiComUtils.GetSystems("ductwork");
				systems.AddRange(iMagiComUtils.GetSystems("Heating"));
			}
			return systems;
		}

		/// <summary>
		/// Method gather all air flows and pressure drops through selected duct systems.
		/// </summary>
		static private void GetDataFromACADObjects(AcadHandlesList selectedHandles, ref AirSides airSides)
		{
			// For each selected part, the class and system ID are read first to decide whether it
			// qualifies.
			MagiComUtils iMagiComUtils = MagiComUtils.GetMagiComUtilsInstance();

			try
			{
				for (int i = 0; i < selectedHandles.Count; ++i)
				{
					string handle = selectedHandles[i];

					string className = iMagiComUtils.GetPartAttribute<string>(handle, "/Part/Class/Name");
					string systemID = iMagiComUtils.GetPartAttribute<string>(handle, "/Part/System/ID", string.Empty);

					// Parts of a system already in airSides are skipped, so the first qualifying
					// part picked for a system supplies that system's flow and pressure drop.
					if (!string.IsNullOrEmpty(className) && !airSides.ContainsSystem(systemID))
					{
						if (className == "MAGIPathwayConnector" || className == "MAGIPathwaySegment")
						{
							// Connectors count only when they are untyped fittings, while every
							// pathway segment counts.
							if (className == "MAGIPathwayConnector" &&
								!iMagiComUtils.IsPartOfType(handle, "EWAPART_UNTYPEDFITTING"))
								continue;

							double airFlow_ls = iMagiComUtils.GetPartAttribute<double>(handle, "/Part/qv_SizingFlow/ls", 0.0);
							double pressureDrop_Pa = iMagiComUtils.GetPartAttribute<double>(handle, "/Part/p_SizingFlow/Pa", 0.0);
							// A part with no system type yields -1 cast to EWA_SystemType.
							EWA_SystemType systemType = iMagiComUtils.GetPartAttribute<EWA_SystemType>(handle, "/Part/System/Type/ID", (EWA_SystemType)(-1));

							airSides.AddSystem(systemID, systemType, airFlow_ls, pressureDrop_Pa);
						}
					}
				}
			}
			catch (Exception)
			{
				// Any failure in any read is replaced by this flow-summation message, whatever
				// caused it.
				throw new ApplicationException("Airflow of the selected duct connection is zero or not calculated. Please calculate first the duct flow summation.");
			}
		}

		/// <summary>
		/// Same scan as the other AirSides reader, with stricter filters: connectors count if they
		/// are untyped fittings or elbows, segments only if they are typed as ducts, and other
		/// classes are skipped.
		/// </summary>
		static private void GetDataFromACADObjectsIncludeBends(AcadHandlesList selectedHandles, ref AirSides airSides)
		{
			MagiComUtils iMagiComUtils = MagiComUtils.GetMagiComUtilsInstance();

			try
			{
				for (int i = 0; i < selectedHandles.Count; ++i)
				{
					string handle = selectedHandles[i];

					string className = iMagiComUtils.GetPartAttribute<string>(handle, "/Part/Class/Name");
					string systemID = iMagiComUtils.GetPartAttribute<string>(handle, "/Part/System/ID", string.Empty);

					if (!string.IsNullOrEmpty(className) && !airSides.ContainsSystem(systemID))
					{
						// Inside this switch, continue moves on to the next handle, while break
						// only leaves the switch so the part's attributes are read.
						switch (className)
						{
							case "MAGIPathwayConnector":
								if (!iMagiComUtils.IsPartOfType(handle, "EWAPART_UNTYPEDFITTING")
									&& !iMagiComUtils.IsPartOfType(handle, "EWAPART_ELBOW"))
								{
									continue;
								}
								break;
							case "MAGIPathwaySegment":
								if (!iMagiComUtils.IsPartOfType(handle, "EWAPART_DUCT"))
								{
									continue;
								}
								break;
							default:
								continue;
						}
						double airFlow_ls = iMagiComUtils.GetPartAttribute<double>(handle, "/Part/qv_SizingFlow/ls", 0.0);
						double pressureDrop_Pa = iMagiComUtils.GetPartAttribute<double>(handle, "/Part/p_SizingFlow/Pa", 0.0);
						EWA_SystemType systemType = iMagiComUtils.GetPartAttribute<EWA_SystemType>(handle, "/Part/System/Type/ID", (EWA_SystemType)(-1));

						airSides.AddSystem(systemID, systemType, airFlow_ls, pressureDrop_Pa);
					}
				}
			}
			catch (Exception)
			{
				throw new ApplicationException("Airflow of the selected duct connection is zero or not calculated. Please calculate first the duct flow summation.");
			}
		}
		
		/// <summary>
		/// Loops until the helper finds a straight duct or an elbow, or the user presses Enter.
		/// Values from the last qualifying part in the selection are written to the device. If
		/// Enter comes first, the device gets round shape, zero sizes and flow, and an empty sound
		/// string. Always returns true.
		/// </summary>
		static public bool GetDataFromDuctOrBend(string prompt, BelviLix.Plugins.Models.Device.PluginDevice device, CustomerData customerData, bool separateInletAndOutlet)
		{
			bool straightOrBendFound = false;

			Models.Device.DeviceShape deviceShape = Models.Device.DeviceShape.Round;
			double width = 0;
			double height = 0;
			double diameter = 0;
			double airFlow_ls = 0;
			string sounds_dB = string.Empty;

			while (!straightOrBendFound)
			{
				SelectObjectsRetVal selectRetVal = 0;

				AcadHandlesList selectedHandles = ACADUtils.SelectObjects(customerData.ApplicationName + " " + prompt, out selectRetVal);

				if (selectRetVal == SelectObjectsRetVal.RETURN ||
					selectRetVal == SelectObjectsRetVal.DOUBLERETURN && straightOrBendFound != false)
				{
					break;
				}

				else if (selectRetVal == SelectObjectsRetVal.OK)
				{
					if (selectedHandles.Count >= 0)
					{
						GetDataFromACADObjects(ref straightOrBendFound, ref deviceShape, ref width, ref height, ref diameter, ref airFlow_ls, ref sounds_dB, selectedHandles);

					}
				}
			}
			// A null device still runs the selection, but nothing is stored.
			if (device != null)
			{
				device.Properties.SetPropertyValue<int>("Shape_ID", (int)deviceShape);
				device.Properties.SetPropertyValue<double>("Width_mm", width);
				device.Properties.SetPropertyValue<double>("Height_mm", height);
				device.Properties.SetPropertyValue<double>("Diameter_mm", diameter);
				device.Properties.SetPropertyValue<double>("AirFlow_ls", airFlow_ls);
				device.Properties.SetPropertyValue<String>("Sounds_dB", sounds_dB);
			}

			return true;
		}

		/// <summary>
		/// Same selection as GetDataFromDuctOrBend, except that any Enter ends it, and the values
		/// go into a new DuctData that is always returned.
		/// </summary>
		static public Models.Ventilation.DuctData ReadDuctData(string applicationName, string prompt)
		{
			Models.Ventilation.DuctData ductData = new Models.Ventilation.DuctData();

			bool ductFound = false;

			Models.Device.DeviceShape deviceShape = Models.Device.DeviceShape.Round;
			double width = 0;
			double height = 0;
			double diameter = 0;
			double airFlow_ls = 0;
			string sounds_dB = string.Empty;

			while (!ductFound)
			{
				SelectObjectsRetVal selectRetVal = 0;

				AcadHandlesList selectedHandles = ACADUtils.SelectObjects(applicationName + " " + prompt, out selectRetVal);

				if (selectRetVal == SelectObjectsRetVal.RETURN ||
					selectRetVal == SelectObjectsRetVal.DOUBLERETURN)
				{
					break;
				}

				else if (selectRetVal == SelectObjectsRetVal.OK)
				{
					if (selectedHandles.Count >= 0)
					{
						GetDataFromACADObjects(ref ductFound, ref deviceShape, ref width, ref height, ref diameter, ref airFlow_ls, ref sounds_dB, selectedHandles);
					}
				}
			}
			// DuctType holds the DeviceShape value cast to int.
			ductData.DuctType = (int)deviceShape;
			ductData.Width_mm = width;
			ductData.Height__mm = height;
			ductData.Diameter_mm = diameter;
			ductData.AirFlow_ls = airFlow_ls;
			ductData.Sounds_dB = sounds_dB;

			return ductData;
		}

		/// <summary>
		/// Method gather all air flows and pressure drops through selected duct systems.
		/// </summary>
		static private void GetDataFromACADObjects(ref bool supplyFound, ref bool outdoorFound, ref bool extractFound, ref bool exhaustFound,
			ref double supplyAirFlow_ls, ref double extractAirFlow_ls, ref double supplyPressureDrop_Pa, ref double outdoorPressureDrop_Pa, ref double extractPressureDrop_Pa, ref double exhaustPressureDrop_Pa,
			ref string supplySystemID, ref string outdoorSystemID, ref string extractSystemID, ref string exhaustSystemID, AcadHandlesList selected_handles, bool separateInletAndOutlet)
		{
			// The found flags and totals are ref values, so they carry over between calls made
			// with the same variables.
			MagiComUtils iMagiComUtils = MagiComUtils.GetMagiComUtilsInstance();

			try
			{
				for (int i = 0; i < selected_handles.Count; ++i)
				{
					string handle = selected_handles[i];

					string class_name = iMagiComUtils.GetPartAttribute<string>(handle, "/Part/Class/Name");
					if (!string.IsNullOrEmpty(class_name))
					{
						// Only untyped fittings on pathway connectors are read. Any other part is
						// ignored.
						if (class_name == "MAGIPathwayConnector" && iMagiComUtils.IsPartOfType(handle, "EWAPART_UNTYPEDFITTING"))
						{

							double airFlow_ls = iMagiComUtils.GetPartAttribute<double>(handle, "/Part/qv_SizingFlow/ls", 0.0);
							double pressureDrop_Pa = iMagiComUtils.GetPartAttribute<double>(handle, "/Part/p_SizingFlow/Pa", 0.0);
							EWA_SystemType systemType = iMagiComUtils.GetPartAttribute<EWA_SystemType>(handle, "/Part/System/Type/ID", (EWA_SystemType)(-1));
							string systemID = iMagiComUtils.GetPartAttribute<string>(handle, "/Part/System/ID", string.Empty);

							// Supply and outdoor share one airflow, and extract and exhaust share
							// another; each takes the larger value. Pressure drops are absolute
							// values. For example, supply at 500 l/s and -120 Pa plus outdoor at
							// 480 l/s and -80 Pa give a supply flow of 500. The supply drop is 200
							// when the sides are combined, or supply 120 and outdoor 80 when
							// separateInletAndOutlet is set.
							switch (systemType)
							{
								case EWA_SystemType.EWAST_SUPPLY:
									// Only the first fitting of each system type counts, because
									// its flag stays set for later parts.
									if (!supplyFound)
									{
										supplySystemID = systemID;
										supplyAirFlow_ls = Math.Max(airFlow_ls, supplyAirFlow_ls);
										if (separateInletAndOutlet)
											supplyPressureDrop_Pa = Math.Abs(pressureDrop_Pa);
										else
											supplyPressureDrop_Pa = supplyPressureDrop_Pa + Math.Abs(pressureDrop_Pa);
										supplyFound = true;
									}
									break;
								case EWA_SystemType.EWAST_OUTDOOR:
									if (!outdoorFound)
									{
										outdoorSystemID = systemID;
										supplyAirFlow_ls = Math.Max(airFlow_ls, supplyAirFlow_ls);
										if (separateInletAndOutlet)
											outdoorPressureDrop_Pa = Math.Abs(pressureDrop_Pa);
										else
											supplyPressureDrop_Pa = supplyPressureDrop_Pa + Math.Abs(pressureDrop_Pa);
										outdoorFound = true;
									}
									break;
								case EWA_SystemType.EWAST_EXTRACT:
									if (!extractFound)
									{
										extractSystemID = systemID;
										extractAirFlow_ls = Math.Max(airFlow_ls, extractAirFlow_ls);
										if (separateInletAndOutlet)
											extractPressureDrop_Pa = Math.Abs(pressureDrop_Pa);
										else
											extractPressureDrop_Pa = extractPressureDrop_Pa + Math.Abs(pressureDrop_Pa);
										extractFound = true;
									}
									break;
								case EWA_SystemType.EWAST_EXHAUST:
									if (!exhaustFound)
									{
										exhaustSystemID = systemID;
										extractAirFlow_ls = Math.Max(airFlow_ls, extractAirFlow_ls);
										if (separateInletAndOutlet)
											exhaustPressureDrop_Pa = Math.Abs(pressureDrop_Pa);
										else
											extractPressureDrop_Pa = extractPressureDrop_Pa + Math.Abs(pressureDrop_Pa);
										exhaustFound = true;
									}
									break;
								default:
									break;
							}
						}
					}
				}
			}
			catch (Exception)
			{
				throw new ApplicationException("Airflow of the selected duct connection is zero or not calculated. Please calculate first the duct flow summation.");
			}
		}

		/// <summary>
		/// Scans the selection for elbow connectors and duct segments. Each match overwrites the
		/// outputs, so the last one in selection order wins. Sizes are read as integers and stored
		/// as doubles.
		/// </summary>
		static private void GetDataFromACADObjects(ref bool straightOrBendFound,
			ref Models.Device.DeviceShape shape, ref double width, ref double height,
			ref double diameter, ref double airFlow_ls, ref string sounds_dB,
			AcadHandlesList selected_handles
			)
		{
			MagiComUtils iMagiComUtils = MagiComUtils.GetMagiComUtilsInstance();

			bool bendFound = false;
			bool straightFound = false;

			try
			{
				for (int i = 0; i < selected_handles.Count; ++i)
				{
					string handle = selected_handles[i];

					string class_name = iMagiComUtils.GetPartAttribute<string>(handle, "/Part/Class/Name");
					if (!string.IsNullOrEmpty(class_name))
					{
						bool isRectangular = iMagiComUtils.IsPartRectangular(handle);

						if (class_name == "MAGIPathwayConnector" && iMagiComUtils.IsPartOfType(handle, "EWAPART_ELBOW"))
						{
							bendFound = true;
							// A round elbow leaves the shape as it was, which is the caller's
							// Round default or a shape set by an earlier part.
							if (isRectangular)
								shape = Models.Device.DeviceShape.ElbowRectangular;
							// Elbow sizes come from the first connection, while duct sizes come
							// from the part itself.
							width = iMagiComUtils.GetPartAttribute<int>(handle, "/Part/Connection[0]/DuctSize/Width", 0);
							height = iMagiComUtils.GetPartAttribute<int>(handle, "/Part/Connection[0]/DuctSize/Height", 0);
						}
						else if (class_name == "MAGIPathwaySegment" && iMagiComUtils.IsPartOfType(handle, "EWAPART_DUCT"))
						{
							straightFound = true;
							if (isRectangular)
							{
								shape = Models.Device.DeviceShape.Rectangular;
							}
							else
							{
								shape = Models.Device.DeviceShape.Round;
							}
							width = iMagiComUtils.GetPartAttribute<int>(handle, "/Part/Width", 0);
							height = iMagiComUtils.GetPartAttribute<int>(handle, "/Part/Height", 0);
						}
						else
						{
							continue;
						}
						diameter = iMagiComUtils.GetPartAttribute<int>(handle, "/Part/Diameter", 0);
						// Becomes true at the first match and stays true, which ends the caller's
						// loop after this call.
						straightOrBendFound = bendFound || straightFound;

						// A failure reading airflow or sound is ignored here, so the previous
						// values stay and the outer error message is not raised.
						try
						{
							airFlow_ls = iMagiComUtils.GetPartAttribute<double>(handle, "/Part/qv_SizingFlow/ls", 0.0);
							sounds_dB = iMagiComUtils.GetPartAttribute<string>(handle, "/Part/Sound/Incoming/dB", string.Empty);
						}
						catch
						{
						}
					}
				}
			}
			catch (Exception)
			{
				// Raised for class, shape, size or diameter read failures.
				throw new ApplicationException("Airflow of the selected duct or bend is zero or not calculated. Please calculate first the duct flow summation.");
			}
		}

		/// <summary>
		/// Does nothing for an empty ID. If connections with this ID exist, their SystemID is set.
		/// Otherwise a duct connection is added that uses the ID as both ID and system ID, with
		/// zero values and default geometry.
		/// </summary>
		static private void SetSystemID(PluginAhu ahu, String systemID, string systemType)
		{
			if (!string.IsNullOrEmpty(systemID))
			{
				List<AhuConnection> connections = null;
				if (ahu != null && ahu.Connections != null)
					connections = ahu.Connections.FindAll(conn => conn.ID == systemID);
				if (connections.Count == 0)
				{
					ahu.Connections.Add(new AhuConnection(systemID, systemType, systemID, 0, 0, new System.Windows.Media.Media3D.Point3D(), new System.Windows.Media.Media3D.Vector3D(), new System.Windows.Media.Media3D.Vector3D(), "duct"));
				}
				else
				{
					connections.ForEach(conn => conn.SystemID = systemID);
				}
			}
		}
	}
}

/* EOF */
