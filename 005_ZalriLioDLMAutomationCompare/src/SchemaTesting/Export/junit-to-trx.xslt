<?xml version="1.0" encoding="utf-8"?>
<!-- Turns JUnit test results (testsuites/testsuite/testcase, with failure or error children) into
     a Visual Studio .trx test run. Ids are guidStub (the first 24 characters of a GUID) followed by
     twelve digits: 0 for the run, the test's position for its definition, and the position plus
     100000000000 for its execution. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
                xmlns="http://microsoft.com/schemas/VisualStudio/TeamTest/2010">
  <xsl:output method="xml" indent="yes" encoding="utf-8"/>
  <xsl:param name="guidStub"/>
  <xsl:param name="testRunName"/>
  <xsl:param name="computerName"/>
  <xsl:variable name="testListId" select="'8c84fa94-04c1-424b-9868-57a2d4851a1d'"/>
  <xsl:variable name="failed" select="count(//testcase[failure or error])"/>

  <xsl:template match="/">
    <TestRun id="{$guidStub}000000000000" name="{$testRunName}">
      <ResultSummary>
        <xsl:attribute name="outcome">
          <xsl:choose>
            <xsl:when test="$failed &gt; 0">Failed</xsl:when>
            <xsl:otherwise>Completed</xsl:otherwise>
          </xsl:choose>
        </xsl:attribute>
        <Counters total="{count(//testcase)}" executed="{count(//testcase)}" passed="{count(//testcase) - $failed}"
                  failed="{count(//testcase[failure])}" error="{count(//testcase[error and not(failure)])}"/>
      </ResultSummary>
      <TestDefinitions>
        <xsl:for-each select="//testcase">
          <UnitTest name="{@name}" id="{$guidStub}{format-number(position(), '000000000000')}">
            <Execution id="{$guidStub}{format-number(position() + 100000000000, '000000000000')}"/>
            <TestMethod codeBase="{$testRunName}" className="{@classname}" name="{@name}"/>
          </UnitTest>
        </xsl:for-each>
      </TestDefinitions>
      <TestLists>
        <TestList name="Results Not in a List" id="{$testListId}"/>
      </TestLists>
      <TestEntries>
        <xsl:for-each select="//testcase">
          <TestEntry testId="{$guidStub}{format-number(position(), '000000000000')}"
                     executionId="{$guidStub}{format-number(position() + 100000000000, '000000000000')}" testListId="{$testListId}"/>
        </xsl:for-each>
      </TestEntries>
      <Results>
        <xsl:for-each select="//testcase">
          <UnitTestResult testName="{@name}" computerName="{$computerName}" duration="{@time}" testListId="{$testListId}"
                          testId="{$guidStub}{format-number(position(), '000000000000')}"
                          executionId="{$guidStub}{format-number(position() + 100000000000, '000000000000')}"
                          testType="13cdc9d9-ddb5-4fa4-a97d-d965ccfc6d4b">
            <xsl:attribute name="outcome">
              <xsl:choose>
                <xsl:when test="failure or error">Failed</xsl:when>
                <xsl:otherwise>Passed</xsl:otherwise>
              </xsl:choose>
            </xsl:attribute>
            <xsl:for-each select="(failure | error)[1]">
              <Output>
                <ErrorInfo>
                  <Message><xsl:value-of select="@message"/></Message>
                  <StackTrace><xsl:value-of select="."/></StackTrace>
                </ErrorInfo>
              </Output>
            </xsl:for-each>
          </UnitTestResult>
        </xsl:for-each>
      </Results>
    </TestRun>
  </xsl:template>
</xsl:stylesheet>
