/*
 * Pairs a logic type with its parameters for queuing. Because it is a struct, changes to a copy
 * taken from a collection must be written back.
 */
using System;

namespace HarborMaster
{
	internal struct LogicQueueEntry
	{
		private Type logicType;

		private CLogicParams logicParams;

		public Type GetLogicType()
		{
			return logicType;
		}

		public void SetLogicType(Type type)
		{
			logicType = type;
		}

		public CLogicParams GetParams()
		{
			return logicParams;
		}

		public void SetParams(CLogicParams parameters)
		{
			logicParams = parameters;
		}
	}
}
