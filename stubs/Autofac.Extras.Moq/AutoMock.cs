// Stand-in for the Autofac.Extras.Moq package, which no registry here serves: only the members of
// AutoMock that SqlConfigTests calls, written from that caller, handing the mocking on to Moq.
using Moq;
using System;
using System.Collections.Generic;

namespace Autofac.Extras.Moq
{
    public class AutoMock
    {
        private readonly Dictionary<Type, Mock> mocks = new Dictionary<Type, Mock>();

        /// <summary>
        /// An AutoMock whose mocks are loose: members not set up return defaults.
        /// </summary>
        public static AutoMock GetLoose()
        {
            return new AutoMock();
        }

        /// <summary>
        /// The one loose mock of T that this AutoMock holds, made on the first call.
        /// </summary>
        public Mock<T> Mock<T>() where T : class
        {
            if (!mocks.TryGetValue(typeof(T), out var mock))
            {
                mock = new Mock<T>(MockBehavior.Loose);
                mocks.Add(typeof(T), mock);
            }
            return (Mock<T>)mock;
        }

        /// <summary>
        /// For an interface, the object of its mock.
        /// </summary>
        public T Create<T>() where T : class
        {
            return Mock<T>().Object;
        }
    }
}
